using System.Collections.Generic;

namespace CommonLib
{
    /// <summary>
    /// The UI string table (English). GetText returns the text of an IDS_ key, or the key itself
    /// when the table has no such key.
    /// </summary>
    public class Language
    {
        private static readonly object s_lockInstance = new object();
        private static Language s_Instance;

        private readonly Dictionary<string, string> m_dicText;

        private Language()
        {
            m_dicText = new Dictionary<string, string>
            {
                { "IDS_CMS_WARNING", "Warning" },
                { "IDS_CMS_MSG_HEARTBEAT_FAIL1", "The connection to the server has been lost (no heartbeat answer)." },
                { "IDS_CMS_MSG_HEARTBEAT_FAIL2", "Check the network and the server, then log in again." },
            };
        }

        public static Language GetInstance()
        {
            lock (s_lockInstance)
            {
                if (s_Instance == null)
                {
                    s_Instance = new Language();
                }
                return s_Instance;
            }
        }

        public string GetText(string strKey)
        {
            if (strKey == null)
            {
                return "";
            }
            string strText;
            return m_dicText.TryGetValue(strKey, out strText) ? strText : strKey;
        }
    }
}
