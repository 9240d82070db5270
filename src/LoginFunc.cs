using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using CommonLib.IManager;
using LogLib;

namespace DllDataMan
{
    /// <summary>
    /// Logs a user in to one management server: opens the web session, reads the user, the user
    /// group and the licence the server answers with, and links the broker session. LogIn and
    /// OpenLogIn ask the id and password in the login window (LogInForm), UIUnlock the password in
    /// the unlock window (UnlockForm); each is shown modally on the calling thread.
    /// Results are RES_CODE values: RES_CODE_SUCCESS, RES_CODE_INVALID_PASSWORD for a wrong id or
    /// password, RES_CODE_ACCOUNT_LOCKED for a locked account, CHANNEL_NOT_CONNECTED when the
    /// broker cannot be reached, otherwise the code the server call returned.
    /// </summary>
    public class LoginFunc
    {
        /// <summary>
        /// Broker port of a user login (the system and device logins in DataMan use the same).
        /// </summary>
        internal const int MOM_PORT = 61616;

        public User m_LogInUser;
        public UserGroup m_LogInUserGroup;
        public bool m_bSaveID;
        public bool m_bAutoLogin;
        public uint m_nLockTime;
        public uint m_nSSLOption;
        public string m_strPlainPassword;
        public int m_SelectedViewer;

        private MQManager m_MQManager;
        private DeleRequestEx m_RequestEx;
        private BaseMan m_ParentMan;

        // This login's own connection to the server; DataMan installs the session it opens in its
        // own WebServiceManager (ADD_SMSessions).
        private WebServiceManager m_WebSrvManager;
        private Guid m_nSMKey;

        private bool m_bLocalMode;
        private bool m_bMulticast;
        private string m_strServerIp;
        private int m_nServerPort;
        private int m_nServerPlainPort;
        private string m_strLogInUserID;
        private string m_strSessionID;
        private string m_strSessionName;
        private string m_strClientIP;
        private Guid m_LogInSiteUID;
        private uint m_nLicenseFeatureID;
        private uint m_nLicenseCap;

        // The unlock window while it is open (ExitUILockDlg closes it).
        private volatile UnlockForm m_UnlockForm;

        public LoginFunc(MQManager mqManager, DeleRequestEx requestEx)
        {
            m_MQManager = mqManager;
            m_RequestEx = requestEx;
            m_WebSrvManager = new WebServiceManager();
            m_nSMKey = DataMan.DEFAULT_SM_KEY;
            m_strServerIp = "";
            m_strLogInUserID = "";
            m_strSessionID = "";
            m_strSessionName = "";
            m_strClientIP = "";
            m_strPlainPassword = "";
        }

        public void SetParentMan(BaseMan parentMan)
        {
            m_ParentMan = parentMan;
        }

        #region settings / getters
        public void SetServerInfo(bool bLocalMode, string strServerIp, int nServerPort)
        {
            m_bLocalMode = bLocalMode;
            m_strServerIp = strServerIp ?? "";
            m_nServerPort = nServerPort;
            m_nServerPlainPort = nServerPort;
        }

        public void SetMulticastInfo(bool bMulticast)
        {
            m_bMulticast = bMulticast;
        }

        public void SetLogInUserID(string strID)
        {
            m_strLogInUserID = strID ?? "";
        }

        public void ClearSessionInfo()
        {
            m_strSessionID = "";
            m_strSessionName = "";
            m_WebSrvManager.SetSessionInfo(m_nSMKey, "", "");
        }

        public string GetServerIp()
        {
            return m_strServerIp;
        }

        /// <summary>
        /// The port in use: the SSL port when the server answered on SSL.
        /// </summary>
        public int GetServerPort()
        {
            return m_nServerPort;
        }

        /// <summary>
        /// The port the server was given with (SetServerInfo), before any switch to SSL.
        /// </summary>
        public int GetServerPlainPort()
        {
            return m_nServerPlainPort;
        }

        public string GetClientIP()
        {
            return m_strClientIP;
        }

        public string GetSessionID()
        {
            return m_strSessionID;
        }

        public string GetSessionName()
        {
            return m_strSessionName;
        }

        public uint GetSSLOption()
        {
            return m_nSSLOption;
        }

        public uint GetLicenseFeatureID()
        {
            return m_nLicenseFeatureID;
        }

        public uint GetLicenseCap()
        {
            return m_nLicenseCap;
        }

        public Guid GetLoginUserSiteUID()
        {
            return m_LogInSiteUID;
        }

        public bool IsLocalMode()
        {
            return m_bLocalMode;
        }

        public bool IsMulticast()
        {
            return m_bMulticast;
        }
        #endregion

        #region login entry points
        /// <summary>
        /// Login where the user types the id and password in the login window, pre-filled with
        /// the server and the id set by SetLogInUserID.
        /// </summary>
        public int LogIn(SystemInfo systemInfo)
        {
            return ShowLogIn(m_strServerIp, m_nServerPlainPort, m_strLogInUserID, "");
        }

        public int AutoLogIn(string strAddress, int nPort, string strID, string strPassword, SystemInfo systemInfo)
        {
            SetServerInfo(m_bLocalMode, strAddress, nPort);
            string strErrorMessage = "";
            int nResult = DoLogIn(strID, strPassword, false, DataMan.DEFAULT_SM_KEY, true, ref strErrorMessage);
            m_bAutoLogin = nResult == (int)RES_CODE.RES_CODE_SUCCESS;
            return nResult;
        }

        public int LogInWithLogInInfo(SystemInfo systemInfo, LogInInfo logInInfo)
        {
            m_bSaveID = logInInfo.m_IsSaveID != 0;
            m_bAutoLogin = logInInfo.m_IsAutoLogIn != 0;
            string strErrorMessage = "";
            return DoLogIn(logInInfo.m_strID, logInInfo.m_strPassword, false, DataMan.DEFAULT_SM_KEY, true, ref strErrorMessage);
        }

        /// <summary>
        /// The login window pre-filled with these values.
        /// </summary>
        public int OpenLogIn(string strAddress, int nPort, string strID, string strPassword)
        {
            return ShowLogIn(strAddress, nPort, strID, strPassword);
        }

        /// <summary>
        /// Shows the login window and logs in with what was typed there: its result, or NO_DATA
        /// when the window is cancelled. Save ID and Auto login are taken from its boxes.
        /// </summary>
        private int ShowLogIn(string strAddress, int nPort, string strID, string strPassword)
        {
            using (LogInForm form = new LogInForm(strAddress, nPort, strID, strPassword, m_bSaveID, m_bAutoLogin))
            {
                if (form.ShowDialog() != DialogResult.OK)
                    return (int)RES_CODE.NO_DATA;
                m_bSaveID = form.SaveID;
                m_bAutoLogin = form.AutoLogin;
                SetServerInfo(m_bLocalMode, form.Address, form.Port);
                string strErrorMessage = "";
                return DoLogIn(form.ID, form.Password, false, DataMan.DEFAULT_SM_KEY, true, ref strErrorMessage);
            }
        }

        /// <summary>
        /// Login to an additional server of the user's server list, under that server's key. No
        /// message box is shown whatever bErrorPopup says; strErrorMessage gets the reason.
        /// </summary>
        public int LogInWithSMInfo(ref User.ServerInfo smInfo, bool bErrorPopup, ref string strErrorMessage)
        {
            return DoLogIn(smInfo.m_strId, smInfo.m_strPassword, false, smInfo.m_nSMKey, false, ref strErrorMessage);
        }

        /// <summary>
        /// Unlocks the UI of the logged-in user: the unlock window on screen nScreenID asks the
        /// password, and the user logs in again with it (bForce: a forced login). The new session
        /// id is then read by DataMan. A closed or cancelled window gives FAILURE.
        /// </summary>
        public int UIUnlock(bool bForce, int nScreenID)
        {
            if (m_LogInUser == null)
                return (int)RES_CODE.NOT_LOGGED_IN_YET;

            string strPassword;
            using (UnlockForm form = new UnlockForm(m_LogInUser.Name, nScreenID))
            {
                m_UnlockForm = form;
                DialogResult nDialogResult = form.ShowDialog();
                m_UnlockForm = null;
                if (nDialogResult != DialogResult.OK)
                    return (int)RES_CODE.FAILURE;
                strPassword = form.Password;
            }

            string strLogInSessionID, strUserUID, strUserGroupUID, strSiteUID;
            uint nLicenseFeatureID, nLicenseCap;
            int nResult = RequestLogIn(m_LogInUser.Name, strPassword, bForce, m_strClientIP, out strLogInSessionID,
                                       out strUserUID, out strUserGroupUID, out strSiteUID, out nLicenseFeatureID, out nLicenseCap);
            if (nResult != (int)RES_CODE.RES_CODE_SUCCESS)
                return nResult;

            m_strPlainPassword = strPassword;
            m_strSessionID = strLogInSessionID;
            m_strSessionName = m_WebSrvManager.GetSessionName();
            m_MQManager.SetSessionID(m_nSMKey, m_strClientIP, m_strSessionID, m_LogInUser.Uuid, m_LogInUserGroup.Uuid);
            return nResult;
        }

        /// <summary>
        /// Closes the unlock window when one is open (from any thread).
        /// </summary>
        public void ExitUILockDlg()
        {
            UnlockForm form = m_UnlockForm;
            if (form != null && form.IsHandleCreated)
                form.BeginInvoke((MethodInvoker)form.Close);
        }
        #endregion

        #region login
        /// <summary>
        /// One login call on the server, forced or not: keeps the lock time it answers and gives
        /// its result as a RES_CODE, with the session, the ids and the licence of the answer.
        /// </summary>
        private int RequestLogIn(string strID, string strPassword, bool bForce, string strClientIP, out string strSessionID,
                                 out string strUserUID, out string strUserGroupUID, out string strSiteUID,
                                 out uint nLicenseFeatureID, out uint nLicenseCap)
        {
            strSessionID = strUserUID = strUserGroupUID = strSiteUID = "";
            uint nLockTime = 0, nPasswordChangePeriod = 0, nLogInFailCnt = 0, nLicenseStatus = 0;
            nLicenseFeatureID = nLicenseCap = 0;
            int nResult;
            if (bForce)
                nResult = m_WebSrvManager.ForceLogInRequest(strID, strPassword, ref strUserUID, ref strUserGroupUID, ref strSiteUID, ref nLockTime, ref nPasswordChangePeriod, strClientIP, ref nLogInFailCnt, ref strSessionID, ref nLicenseStatus, ref nLicenseFeatureID, ref nLicenseCap);
            else
                nResult = m_WebSrvManager.LogInRequest(strID, strPassword, ref strUserUID, ref strUserGroupUID, ref strSiteUID, ref nLockTime, ref nPasswordChangePeriod, strClientIP, ref nLogInFailCnt, ref strSessionID, ref nLicenseStatus, ref nLicenseFeatureID, ref nLicenseCap);
            m_nLockTime = nLockTime;
            return ToResCode(nResult);
        }

        private static int ToResCode(int nResult)
        {
            if (nResult == (int)RES_CODE.SUCCESS)
                return (int)RES_CODE.RES_CODE_SUCCESS;
            // HTTP 401/403: the server refused the id or the password; the lock warning is a
            // refused password with the account not locked yet.
            if (nResult == (int)HttpStatusCode.Unauthorized || nResult == (int)HttpStatusCode.Forbidden || nResult == (int)RES_CODE.NW_ERR_LOGIN_LOCK_WARNING)
                return (int)RES_CODE.RES_CODE_INVALID_PASSWORD;
            if (nResult == (int)RES_CODE.NW_ERR_LOGIN_LOCK)
                return (int)RES_CODE.RES_CODE_ACCOUNT_LOCKED;
            return nResult;
        }

        /// <summary>
        /// The local address this machine uses to reach the server (no packet is sent).
        /// </summary>
        private static string GetLocalIPFor(string strServerIp, int nPort)
        {
            try
            {
                using (Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    sock.Connect(strServerIp, nPort);
                    return ((IPEndPoint)sock.LocalEndPoint).Address.ToString();
                }
            }
            catch (Exception)
            {
                return "127.0.0.1";
            }
        }

        private int DoLogIn(string strID, string strPassword, bool bForce, Guid nSMKey, bool bMainLogin, ref string strErrorMessage)
        {
            if (string.IsNullOrEmpty(strID))
            {
                strErrorMessage = "no login id";
                return (int)RES_CODE.NO_DATA;
            }
            if (strPassword == null)
                strPassword = "";

            m_WebSrvManager.AddWebSession(nSMKey);
            m_WebSrvManager.SetWebServerInfo(nSMKey, m_strServerIp, m_nServerPlainPort);

            // Plain or SSL: a probe that answers with another port means the server speaks SSL there.
            int nSSLPort = 0;
            int nAlive = m_WebSrvManager.IsAliveServer_withSSL(nSMKey, m_strServerIp, m_nServerPlainPort, ref nSSLPort);
            if (nAlive != 0 && nAlive != (int)RES_CODE.WRONG_FORMAT && nSSLPort > 0)
            {
                m_nSSLOption = 1;
                m_nServerPort = nSSLPort;
            }
            else
            {
                m_nSSLOption = 0;
                m_nServerPort = m_nServerPlainPort;
            }
            m_WebSrvManager.SetWebServerInfo(nSMKey, m_strServerIp, m_nServerPort);
            m_WebSrvManager.SetWebServerSSLInfo(nSMKey, m_nSSLOption);

            string strClientIP = GetLocalIPFor(m_strServerIp, m_nServerPort);
            string strLogInSessionID, strUserUID, strUserGroupUID, strSiteUID;
            uint nLicenseFeatureID, nLicenseCap;
            int nResult = RequestLogIn(strID, strPassword, bForce, strClientIP, out strLogInSessionID,
                                       out strUserUID, out strUserGroupUID, out strSiteUID, out nLicenseFeatureID, out nLicenseCap);
            if (nResult != (int)RES_CODE.RES_CODE_SUCCESS)
            {
                strErrorMessage = string.Format("login to {0}:{1} failed ({2})", m_strServerIp, m_nServerPort, nResult);
                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, "[LoginFunc] " + strErrorMessage);
                return nResult;
            }

            Guid userUID;
            Guid userGroupUID;
            Guid siteUID;
            Guid.TryParse(strUserUID, out userUID);
            Guid.TryParse(strUserGroupUID, out userGroupUID);
            Guid.TryParse(strSiteUID, out siteUID);
            string strSessionName = m_WebSrvManager.GetSessionName();
            m_WebSrvManager.SetWebSessionInfo(nSMKey, null, m_MQManager, strSessionName, strLogInSessionID, strID, strPassword, userGroupUID, userUID);

            // The user and the group as the server keeps them; the login answer's ids stand in
            // when the server has no record of them.
            User user = m_WebSrvManager.SelectUnit(nSMKey, userUID, typeof(User)) as User;
            if (user == null)
            {
                user = new User(userUID, siteUID);
                user.Name = strID;
            }
            if (string.IsNullOrEmpty(user.m_strPassword))
                user.m_strPassword = strPassword;
            user.m_nLogInSMKey = nSMKey;
            UserGroup userGroup = m_WebSrvManager.SelectUnit(nSMKey, userGroupUID, typeof(UserGroup)) as UserGroup;
            if (userGroup == null)
                userGroup = new UserGroup(userGroupUID, siteUID);

            // The broker session: under DEFAULT_SM_ZERO until its session id is set, then under the
            // server's key (the order DataMan's own logins use).
            Guid nMQKey = bMainLogin ? DataMan.DEFAULT_SM_ZERO : nSMKey;
            m_MQManager.AddMQSession(nMQKey);
            uint nClientPort = 0;
            if (!m_MQManager.InitMOMStub(nMQKey, m_strServerIp, MOM_PORT, ref strClientIP, ref nClientPort))
            {
                strErrorMessage = string.Format("broker {0}:{1} not reachable", m_strServerIp, MOM_PORT);
                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, "[LoginFunc] " + strErrorMessage);
                m_WebSrvManager.LogOutRequest(nSMKey);
                m_WebSrvManager.SetSessionInfo(nSMKey, "", "");
                return (int)RES_CODE.CHANNEL_NOT_CONNECTED;
            }
            m_MQManager.SetSessionID(nMQKey, strClientIP, strLogInSessionID, userUID, userGroupUID);
            m_MQManager.ChangeSMKey(nMQKey, nSMKey);

            m_nSMKey = nSMKey;
            m_LogInUser = user;
            m_LogInUserGroup = userGroup;
            m_LogInSiteUID = siteUID;
            m_strPlainPassword = strPassword;
            m_strSessionID = strLogInSessionID;
            m_strSessionName = strSessionName;
            m_strClientIP = strClientIP;
            m_nLicenseFeatureID = nLicenseFeatureID;
            m_nLicenseCap = nLicenseCap;

            // The licence is the one the server answered with; an additional server does not
            // replace the login server's.
            if (bMainLogin)
                LicenseHandler.SetLicense((LICENSE_FEATURE_ID)nLicenseFeatureID, (LICENSE_CAP)nLicenseCap);

            return (int)RES_CODE.RES_CODE_SUCCESS;
        }
        #endregion
    }
}
