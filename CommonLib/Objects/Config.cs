using System;
using System.Collections.Generic;

namespace CommonLib
{
    /// <summary>
    /// A configuration export: the file it is written to and the progress reported back.
    /// </summary>
    public class CfgExport : BaseObj
    {
        public string m_strFileName = "";
        public uint m_nProgress;
    }

    /// <summary>
    /// A configuration import: the file it is read from and the progress reported back.
    /// </summary>
    public class CfgImport : BaseObj
    {
        public string m_strFileName = "";
        public uint m_nProgress;
    }

    /// <summary>
    /// A DDNS test of a unit (Uuid): the address, port and DDNS id to test, and the result.
    /// </summary>
    public class DdnsTest : BaseObj
    {
        public string m_strAddress = "";
        public uint m_nPort;
        public string m_strDdnsID = "";
        public bool m_bStatus;
    }

    /// <summary>
    /// An e-mail setting.
    /// </summary>
    public class Email : BaseObj
    {
    }

    /// <summary>
    /// Files to upload to or download from the server.
    /// </summary>
    public class FileManageCtrl : BaseObj
    {
        public class FileItem
        {
            public FILE_TYPE m_nFileType;
            /// <summary>The server's index of the file (0: none yet).</summary>
            public uint m_nIndex;
            public string m_strFilePath = "";
            public string m_strFileName = "";
            public string m_strQueryString = "";
        }

        public List<FileItem> m_lstFile = new List<FileItem>();
    }

    /// <summary>
    /// A health check request (m_type: which information) and its answer (m_strHealthInfo).
    /// m_Loction is the caller's own tag, carried back.
    /// </summary>
    public class HealthcheckInfo : BaseObj
    {
        public string m_type = "";
        public string m_Loction = "";
        public string m_strHealthInfo = "";
    }

    /// <summary>
    /// A password change of a user.
    /// </summary>
    public class PasswordChangeInfo : BaseObj
    {
        public string m_strUserID = "";
        public string m_strOldPassword = "";
        public string m_strNewPassword = "";
    }
}
