using System;
using System.Diagnostics;

namespace LogLib
{
    /// <summary>
    /// Writes one timestamped debug line per call to standard error and to the trace listeners.
    /// The category is whatever the caller classifies the line by: a number (LogManager.MT_ERROR,
    /// Log_Const.LOG_INFORMATION, a casted type) or any enum (LOG_CATEGORY, LOG_LEVEL, ...).
    /// </summary>
    public class LogManager
    {
        public const int MT_ERROR = 1;

        private static readonly object s_lockWrite = new object();

        public static void OutputDebugString(int nCategory, object Sender, string strMessage, SUB_LOG_TYPE nSubType = SUB_LOG_TYPE.INFO)
        {
            Write(nCategory.ToString(), Sender, strMessage, nSubType);
        }

        public static void OutputDebugString(Enum Category, object Sender, string strMessage, SUB_LOG_TYPE nSubType = SUB_LOG_TYPE.INFO)
        {
            Write(Category == null ? "" : Category.ToString(), Sender, strMessage, nSubType);
        }

        private static void Write(string strCategory, object Sender, string strMessage, SUB_LOG_TYPE nSubType)
        {
            string strSender = Sender == null ? "" : Sender.GetType().Name;
            string strLine = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} [{1}][{2}] {3} : {4}",
                                           DateTime.Now, strCategory, nSubType, strSender, strMessage);

            lock (s_lockWrite)
            {
                try
                {
                    Console.Error.WriteLine(strLine);
                    Trace.WriteLine(strLine);
                }
                catch (Exception)
                {
                    // A closed or broken output must never break the caller.
                }
            }
        }
    }
}
