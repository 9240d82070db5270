using System;
using System.Collections.Generic;
using CommonLib.Control;

namespace CommonLib.Control
{
    /// <summary>
    /// One log record: written by the client (insert, transfer, confirm) or received from the
    /// server (event log notices, query results).
    /// </summary>
    public class Log : BaseObj
    {
        /// <summary>
        /// The log types DataMan tests by name on a received log (Log.LOG_TYPE.X); they are values
        /// of CommonLib.LOG_TYPE, the type of m_nType.
        /// </summary>
        public static class LOG_TYPE
        {
            public const CommonLib.LOG_TYPE LOG_TYPE_LICENSE = CommonLib.LOG_TYPE.LOG_TYPE_LICENSE;
            public const CommonLib.LOG_TYPE LOG_TYPE_ACTION_MSG_USER = CommonLib.LOG_TYPE.LOG_TYPE_ACTION_MSG_USER;
            public const CommonLib.LOG_TYPE LOG_TYPE_SEARCH_MSG_USER = CommonLib.LOG_TYPE.LOG_TYPE_SEARCH_MSG_USER;
        }

        public long m_nLogID;
        public CommonLib.LOG_TYPE m_nType;
        public int m_nSubLogType;
        public ulong m_nSourceType;
        public CONFIRM_STATUS m_nStatus;
        public RES_CODE m_nResCode;
        public Guid m_DeviceUuid;
        public string m_strName = "";
        public string m_strUser = "";
        public string m_strKeyword = "";
        public string m_strDescription = "";
        public string m_strLogMsg = "";
        /// <summary>Time of the log (UTC).</summary>
        public DateTime m_tTime;
        /// <summary>Time of the log on the machine that wrote it (local time).</summary>
        public DateTime m_tLocalTime;
        public DateTime m_tConfirmTime;

        public Log()
        {
            m_tLocalTime = DateTime.Now;
            m_tTime = m_tLocalTime.ToUniversalTime();
        }

        public Log(CommonLib.LOG_TYPE nType) : this()
        {
            m_nType = nType;
        }
    }

    /// <summary>
    /// A confirm type the server knows (SUB_VMC_GET_CONFIRM_TYPE).
    /// </summary>
    public class ConfirmType : BaseObj
    {
    }
}

namespace CommonLib
{
    /// <summary>
    /// A log query: the server (m_nSMKey), the time range and the log types to look for. The
    /// query fills m_lstLog with the logs found. The backup fields name the file a log backup
    /// is downloaded to.
    /// </summary>
    public class LogQuery : BaseObj
    {
        public Guid m_nSMKey;
        public CONFIRM_TIME_TYPE m_nTimeType;
        public DateTime m_tStart;
        public DateTime m_tEnd;
        /// <summary>Log types to look for; empty means all types.</summary>
        public List<LOG_TYPE> m_lstLogType = new List<LOG_TYPE>();
        /// <summary>The logs found.</summary>
        public List<Log> m_lstLog = new List<Log>();
        public string m_strLogBackupFilePath = "";
        public string m_strLogBackupFileName = "";
    }
}
