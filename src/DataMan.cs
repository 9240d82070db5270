/*
 * Keeps a client's login state and data links to management servers and runs timers against them.
 * It builds an XML store, a message-queue manager, a web-service manager and a login helper in
 * Init, and starts a one-shot heartbeat timer that re-arms itself and a periodic resource-usage
 * timer. Both timers skip work until a session ID exists and while the service is invalid,
 * suspended, stopped, importing or initializing. Heartbeat results can force a logout, and
 * message-queue drops show a blocking warning. Each path ends by raising an EventObj through
 * OnEvent. Release sets the exit flag before tearing down the timers, so their callbacks stop
 * recreating themselves.
 */
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using CommonLib.IManager;
using CommonLib.XMLManagerImpls;
using CommonMessageForms;
using LogLib;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace DllDataMan
{
    public partial class DataMan : BaseMan
    {
        /// <summary>
        /// Passes the event unchanged to OnEvent, so outside callers can raise an update through
        /// this manager's normal event path.
        /// </summary>
        public void NotifyUpdateObjectEvent(EventObj EvtObj)
        {
            OnEvent(EvtObj);
        }

        public const int INVALID_SERVER = -1;

        /// <summary>
        /// Entry handed to LoginFunc as a DeleRequestEx: runs a request through Request.
        /// </summary>
        public int RequestEx(ref RequestObj ReqObj)
        {
            return Request(ref ReqObj);
        }

        public const int SITE_DEVICE_MAPPING = 1024;
        public const int USERGROUP_DEVICE_MAPPING = 1025;
        public const int USERGROUP_LAYOUT_MAPPING = 1026;
        public const int SITE_EXTERNAL_DEVICE_MAPPING = 1027;

        public const Int32 DB_NOTI_DEVICE_ACTIVE = 0x20;
        public const Int32 DB_NOTI_DEVICE_INACTIVE = 0x40;
        public const Int32 DB_NOTI_MG_CHANGED = 0x80;
        public const Int32 DB_NOTI_EXTERNAL_DEVICE_ADD = 0x100;
        public const Int32 DB_NOTI_EXTERNAL_DEVICE_UPDATE = 0x200;
        public const Int32 DB_NOTI_EXTERNAL_DEVICE_DELETE = 0x400;
        public const Int32 DB_NOTI_LICENSE_CHANGE = 0x800;
        public const Int32 DB_NOTI_FEDERATION_CHANGE = 0x1600;
        public const Int32 DB_NOTI_FEDERATION_CONNECT = 0x3200;
        public const Int32 DB_NOTI_FEDERATION_DISCONNECT = 0x6400;
        public const Int32 DB_NOTI_FILE_UPDATE = 0x4000;
        public const Int32 DB_NOTI_SSL_CHANGE = 0x5B26;


        /// <summary>
        /// Set only by AcceptInput when a SYSTEM input arrives; Release clears it.
        /// </summary>
        private IManInputSink       m_ISystemSink;
        private XMLManager          m_DbMan;

        private MQManager           m_MQManager;
        private WebServiceManager   m_WebSrvManager;
        private LoginFunc           m_LogInFunc;
        private LogInInfo           m_LogInInfo;
        /// <summary>
        /// Counts consecutive heartbeat replies of 1091. Any other reply resets it to zero, and so
        /// does passing the threshold.
        /// </summary>
        private int                 m_nHeartBeatFailCnt;
        private Timer               m_HeartBeatTimer;
        /// <summary>
        /// State object of the heartbeat timer. Each callback signals it on exit, and Release waits
        /// on it before disposing the timer.
        /// </summary>
        private WaitHandle          m_hHeartbeatExitEvent;
        private UserGroup           m_LogInUserGroup;
        private User                m_LogInUser;
        private List<BaseObj>       m_ltBitDevice;
        private List<BaseObj>       m_ltOpticalZoneStatus;
        /// <summary>
        /// Held by NotifyMOMReconnect around PostLogin so concurrent reconnect notices post one at
        /// a time.
        /// </summary>
        private object              m_lockObj;


        private Guid                m_nLogInUserUID;
        private Guid                m_LogInVMDUuid;
        private object              m_VMDLogInLockObj;
        /// <summary>
        /// Held for the whole of each heartbeat callback, so heartbeat runs never overlap.
        /// </summary>
        private object              m_lockSMInfo;
        private string              m_strClientIP;

        private RequestObj          m_ExportReqObj;
        private RequestObj          m_ImportReqObj;
        private RequestObj          m_DBInitReqObj;
        /// <summary>
        /// While empty, both timer callbacks return without contacting the server.
        /// </summary>
        private string              m_strSessionID;
        private string              m_strPlainPassword;
        private Guid                m_UserUID;
        private Guid                m_LoginUserGroupUID;
        private string              m_strGroupLevel;
        private bool                m_bImporting;
        private bool                m_bInitializing;
        private uint                m_nUID;
        private Guid                externalComponentGuid;

        private bool                m_bExit;
        /// <summary>
        /// Passed as the recover flag on the main-server heartbeat. Extra servers always send true.
        /// </summary>
        private bool                m_bRecoverSession;
        /// <summary>
        /// Threshold that m_nHeartBeatFailCnt must exceed before a 1091 reply forces a logout. With
        /// a value of 2, the third consecutive 1091 triggers it.
        /// </summary>
        private int                 m_nMaxHeartbeatFailCnt;

        private ResourceMonitoring.ResourceMonitoringLib m_resourceMonitoringMgr;

        private Timer               m_ResourceMonitoringTimer;

        private DataCenter          m_DataCenter;
        private DecoderServer       m_VMDInfo;
        /// <summary>
        /// Incremented by the resource-monitoring timer each time sending usage data returns a
        /// non-zero code.
        /// </summary>
        public int g_nHeartbeatFailCount = 0;

        #region [ SSL NOTICE ]
        /// <summary>
        /// Stays null after Init. Release waits on and disposes it only when it has been created.
        /// </summary>
        private Timer m_LogInTimer;
        private WaitHandle m_hLogInTimerEvent;
        private String m_strSSLCertificationName;
        private String m_strSSLExpireDate;
        #endregion

        #region [ Constructor / Method ]
        public DataMan()
        {
            Init(DataCenter.GetInstance());

        }
        public DataMan(DataCenter dataCenter)
        {
            Init(dataCenter);
        }

        /// <summary>
        /// Shared by both constructors, so a DataMan built with its own DataCenter gets the same
        /// setup. The timers start at the end of this method and can fire about ten seconds later,
        /// so the fields they read must already be set before them.
        /// </summary>
        public void Init(DataCenter dataCenter)
        {
            m_nManType = MAN_TYPE.DATAMAN;
            m_bImporting = false;
            m_bInitializing = false;
            m_ISystemSink = null;
            m_bExit = false;
            m_DataCenter = dataCenter;

            // A CLIENT_SDK build reads a fixed XML file name. Other builds use the path that
            // CommUtil.GetDBFilePathRegValue returns.
            if (CommUtil.GetModelType() == MODEL_TYPE.CLIENT_SDK)
            {
                m_DbMan = new XMLManager("ClientSDK.xml");
            }
            else
            {
                string strDBFilePath = CommUtil.GetDBFilePathRegValue();
                m_DbMan = new XMLManager(strDBFilePath);
            }

            m_MQManager = new MQManager(this);
            m_WebSrvManager = new WebServiceManager();

            m_lockObj = new object();
            m_lockSMInfo = new object();
            m_VMDLogInLockObj = new object();

            m_ltBitDevice = new List<BaseObj>();
            m_ltOpticalZoneStatus = new List<BaseObj>();

            // Placeholder group with empty Guids, so lookups that read m_LogInUserGroup.Uuid have
            // an object before any login.
            m_LogInUserGroup = new UserGroup(new Guid(), new Guid());
            // LoginFunc sends its requests back through RequestEx, and from there through this
            // manager's Request.
            m_LogInFunc = new LoginFunc(m_MQManager, new DeleRequestEx(RequestEx));
            m_LogInFunc.SetParentMan(this);

            m_nHeartBeatFailCnt = 0;
            m_nLogInUserUID = new Guid();
            m_LogInVMDUuid = new Guid();
            m_nLogInUserUID = new Guid();
            m_strPlainPassword = "";
            m_strSessionID = "";
            
            m_HeartBeatTimer = null;
            m_hHeartbeatExitEvent = new AutoResetEvent(false);
            m_nHeartBeatFailCnt = 0;

            TimerCallback heartbeatDeleg = new TimerCallback(HeartBeatCheck);
            // Due time 10000 with period 0 makes the heartbeat one-shot. HeartBeatCheck re-arms it
            // after each run, so runs never overlap.
            m_HeartBeatTimer = new Timer(heartbeatDeleg, m_hHeartbeatExitEvent, 10000, 0);

            m_resourceMonitoringMgr = new ResourceMonitoring.ResourceMonitoringLib();

            // Periodic timer: first run after 10 s, then every 5 s. It does not wait for the
            // previous run to finish.
            m_ResourceMonitoringTimer = new Timer(ResourceMonitoringTimerFunc, this, 10000, 5000);

            #region [ SSL NOTICE ]
            m_LogInTimer = null;

            m_strSSLCertificationName = "";
            m_strSSLExpireDate = "";
            #endregion

            // SSL 인증서 정보(발급자, 만료일)를 기록하고, 인증서 검증 결과는 플랫폼 기본 검증 결과를 따름
            ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;

            m_VMDInfo = new DecoderServer();
        }
        #endregion

        #region [ SSL NOTICE ]
        /// <summary>
        /// Despite the name, returns true only when there are no SSL policy errors, so a
        /// certificate with any error is rejected. Issuer and expiry strings are overwritten on
        /// every validation.
        /// </summary>
        public bool AcceptAllCertifications(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certification,
                                            System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            m_strSSLCertificationName = certification.GetIssuerName();
            m_strSSLExpireDate = certification.GetExpirationDateString();
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }
        #endregion

        #region [ Login / Field Get Function ]
        /// <summary>
        /// Returns the Uuid of the nearest SERVER-type parent channel of nUID. Returns an empty
        /// Guid on PSIM, or when there is no such parent.
        /// </summary>
        public Guid         FindSMKey(Guid nUID)
        {
            Guid nSMKey = new Guid();
            if (CommUtil.GetModelType() == MODEL_TYPE.PSIM)
            {
                return new Guid();
            }

            BaseUnit parentBase = m_DataCenter.FindParentChannel(nUID, CHANNEL_TYPE.SERVER);
            if (parentBase != null)
            {
                nSMKey = parentBase.Uuid;
            }

            return nSMKey;
        }

        /// <summary>
        /// Casts whatever GetConfig returns for the resolved group Uuid. An unknown key resolves to
        /// the empty Guid first.
        /// </summary>
        public UserGroup    FindLogInUserGroup(Guid nSMKey)
        {
            Guid userGroupUID = FindLogInUserGroupUID(nSMKey);

            return (UserGroup)m_DataCenter.GetConfig(userGroupUID);
        }
        /// <summary>
        /// PSIM and the main login server both return the main login group. Other keys are matched
        /// against the user's extra server list, and the first match wins. No match gives an empty
        /// Guid.
        /// </summary>
        public Guid         FindLogInUserGroupUID(Guid nSMKey)
        {
            Guid nUserGroupUID = new Guid();
            if (CommUtil.GetModelType() == MODEL_TYPE.PSIM)
            {
                return m_LogInUserGroup.Uuid;
            }

            if (m_LogInUser.m_nLogInSMKey == nSMKey)
            {
                return m_LogInUserGroup.Uuid;
            }

            for (int i = 0; i < m_LogInUser.m_lstServerInfo.Count; i++)
            {
                if (nSMKey == m_LogInUser.m_lstServerInfo[i].m_nSMKey)
                {
                    nUserGroupUID = m_LogInUser.m_lstServerInfo[i].m_LogInUserGroup.Uuid;
                    break;
                }
            }

            return nUserGroupUID;
        }

        /// <summary>
        /// Same lookup as FindLogInUserGroupUID but for the user, without the PSIM shortcut. The
        /// main server's key returns m_nLogInUserUID and an unmatched key returns an empty Guid.
        /// </summary>
        public Guid         FindLogInUserUID(Guid nSMKey)
        {
            Guid nUserUID = new Guid();

            if (m_LogInUser.m_nLogInSMKey == nSMKey)
            {
                return m_nLogInUserUID;
            }

            for (int i = 0; i < m_LogInUser.m_lstServerInfo.Count; i++)
            {
                if (nSMKey == m_LogInUser.m_lstServerInfo[i].m_nSMKey)
                {
                    nUserUID = m_LogInUser.m_lstServerInfo[i].m_LogInUser.Uuid;
                    break;
                }
            }

            return nUserUID;
        }

        /// <summary>
        /// A top site is one whose ParentUuid equals the server key. The first in list order is
        /// returned, and an empty or unmatched list gives an empty Guid.
        /// </summary>
        public Guid         FindTopSiteUID(List<BaseObj> ltSite, Guid nSMKey)
        {
            Guid nTopSiteUID = new Guid();
            int nTopSiteCnt = ltSite.Count;

            for (int i = 0; i < nTopSiteCnt; i++)
            {
                BaseObj siteObj = ltSite[i];
                if (nSMKey == siteObj.ParentUuid)
                {
                    nTopSiteUID = siteObj.Uuid;
                    break;
                }
            }

            return nTopSiteUID;
        }
        #endregion

        #region [ Timer Function ]
        /// <summary>
        /// Collects usage data and posts it as JSON only when a session exists, the service is
        /// active, nothing is importing or initializing, and the build is not CLIENT_SDK. An empty
        /// JSON string sends nothing.
        /// </summary>
        public void ResourceMonitoringTimerFunc(object state)
        {
            try
            {
                if (m_WebSrvManager == null)
                {
                    return;
                }

                if (m_strSessionID.Length == 0)
                {
                    return;
                }

                if (m_nStatus == SERVICE_STATUS.SERVICE_INVALID ||
                    m_nStatus == SERVICE_STATUS.SERVICE_SUSPENDED ||
                    m_nStatus == SERVICE_STATUS.SERVICE_STOPPED ||
                    m_bImporting == true ||
                    m_bInitializing == true)
                {
                    return;
                }

                if (CommUtil.GetModelType() == MODEL_TYPE.CLIENT_SDK)
                {
                    return;
                }

                m_resourceMonitoringMgr.getUsageData();

                string strJsonData = m_resourceMonitoringMgr.generateJson();

                if (strJsonData.Length > 0)
                {
                    int nRetCode = m_WebSrvManager.SendResourceMonitoringInfo(strJsonData);
                    if (nRetCode != 0)
                    {
                        g_nHeartbeatFailCount++;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged and swallowed, so the periodic timer keeps running.
                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, "[EXCEPTION] ResourceMonitoringTimerFunc : " + ex.Message, SUB_LOG_TYPE.ERROR);
            }
        }
        #endregion

        #region [ SSL NOTICE ]
        /// <summary>
        /// Retries login to each extra server that is not yet logged in and has a non-empty IP and
        /// a positive port. A server missing either is only logged as a failure.
        /// </summary>
        public void LogInTimerFunc(object state)
        {

            AutoResetEvent LogInTimerEvent = (AutoResetEvent)state;

            try
            {
                if (m_LogInUserGroup == null)
                {
                    return;
                }
                if (m_LogInUser.m_lstServerInfo == null)
                {
                    return;
                }
                if ((m_nStatus == SERVICE_STATUS.SERVICE_INVALID) ||
                   (m_nStatus == SERVICE_STATUS.SERVICE_SUSPENDED) ||
                   (m_nStatus == SERVICE_STATUS.SERVICE_STOPPED) ||
                   (m_bImporting == true) ||
                   (m_bInitializing == true))
                {
                    return;
                }

                for (int i = 0; i < m_LogInUser.m_lstServerInfo.Count; i++)
                {
                    User.ServerInfo serverInfo = m_LogInUser.m_lstServerInfo[i];
                    if (serverInfo.m_bLogInOk == false)
                    {
                        if (serverInfo.m_strServerIp.Length > 0 && serverInfo.m_nServerPort > 0)
                        {
                            int result = LogInWithSMInfo(ref serverInfo, false);
                            if (result != 0)
                            {
                                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, string.Format("MESSAGE : SM Server Login Fail : {0}:{1}", serverInfo.m_strServerIp, serverInfo.m_nServerPort));
                            }
                            else
                            {
                                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, string.Format("MESSAGE : SM Server Login OK : {0}:{1}", serverInfo.m_strServerIp, serverInfo.m_nServerPort));

                                // After a successful login, fetches every object from that server.
                                // A non-null result is forwarded as one DATA_IS_READY /
                                // UPDATE_EXTERNAL_SERVER event carrying all the objects.
                                List<BaseObj> ltBase = GET_ALLOBJECT_INFO(m_LogInUser.m_lstServerInfo[i].m_nSMKey, m_LogInUser.m_lstServerInfo[i].m_strServerIp, m_LogInUser.m_lstServerInfo[i].m_nServerPort);

                                if (ltBase != null)
                                {
                                    var noti = new EventObj();
                                    noti.m_nCommand = EVENT_TYPE.DATA_IS_READY;
                                    noti.m_nSubCommand = SUB_EVENT_TYPE.UPDATE_EXTERNAL_SERVER;

                                    foreach (var item in ltBase)
                                    {
                                        noti.m_lstData.Add(item);
                                    }

                                    OnEvent(noti);
                                }                               
                            }
                        }
                        else
                        {
                            LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, string.Format("MESSAGE : SM Server Login Fail : {0}:{1}", serverInfo.m_strServerIp, serverInfo.m_nServerPort));
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, "[EXCEPTION] LogInTimerFunc : " + ex.Message, SUB_LOG_TYPE.ERROR);
            }
            finally
            {
                // Re-arms the timer for another run 30 s later and signals the state event. If
                // that throws and the manager is not exiting, a fresh event and timer replace
                // them.
                try
                {
                    if (m_LogInTimer != null)
                    {
                        m_LogInTimer.Change(30000, 0);
                    }

                    LogInTimerEvent.Set();
                }
                catch (System.Exception)
                {
                    if (m_bExit == false)
                    {
                        m_hLogInTimerEvent = new AutoResetEvent(false);

                        TimerCallback logInDeleg = new TimerCallback(LogInTimerFunc);
                        m_LogInTimer = new Timer(logInDeleg, m_hLogInTimerEvent, 30000, 0);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Runs once per timer shot under m_lockSMInfo. The early returns still pass through
        /// finally, which releases the lock and re-arms the timer.
        /// </summary>
        public void HeartBeatCheck(object state)
        {

            AutoResetEvent HeartbeatExitEvent = (AutoResetEvent)state;

            try
            {
                Monitor.Enter(m_lockSMInfo);

                if (m_WebSrvManager == null)
                {
                    return;
                }

                if (m_strSessionID.Length == 0)
                {
                    return;
                }

                if (m_nStatus == SERVICE_STATUS.SERVICE_INVALID ||
                    m_nStatus == SERVICE_STATUS.SERVICE_SUSPENDED ||
                    m_nStatus == SERVICE_STATUS.SERVICE_STOPPED ||
                    m_bImporting == true ||
                    m_bInitializing == true)
                {
                    return;
                }

                int nRetCode = 0;

                // Heartbeat for the main login server using the stored ID, plain password, client
                // IP and recover flag. The reply code picks the branch below.
                nRetCode = m_WebSrvManager.HeartBeat(m_LogInUser.m_nLogInSMKey, m_LogInInfo.m_strID, m_strPlainPassword,
                                                     m_strClientIP, m_bRecoverSession);
                bool bIsLogOut = false;
                // Reply 1091 is tolerated up to the threshold. On PSIM and MON it returns at once,
                // with no counting and no logout.
                if (nRetCode == 1091)
                {
                    if (CommUtil.GetModelType() == MODEL_TYPE.PSIM || CommUtil.GetModelType() == MODEL_TYPE.MON)
                    {
                        return;
                    }


                    m_nHeartBeatFailCnt++;

                    LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, "MESSAGE : Mgmt Heartbeat fail...!!! CurFailCnt = " + m_nHeartBeatFailCnt);

                    // Example with a threshold of 3: the fourth consecutive 1091 resets the
                    // counter to 0, and if the service is RUNNING it forces a logout.
                    if (m_nHeartBeatFailCnt > m_nMaxHeartbeatFailCnt)
                    {
                        m_nHeartBeatFailCnt = 0;
                        if (this.m_nStatus == SERVICE_STATUS.SERVICE_RUNNING)
                        {
                            bIsLogOut = true;
                        }
                    }
                }
                else if (nRetCode == 516)
                {
                    m_nHeartBeatFailCnt = 0;

                    if (this.m_nStatus == SERVICE_STATUS.SERVICE_RUNNING)
                    {
                        bIsLogOut = true;
                    }
                }
                else
                {
                    m_nHeartBeatFailCnt = 0;
                }

                // Logout drops the main server's queue stub, marks only MGR builds invalid, and
                // raises DATA_IS_NEEDED / HEARTBEAT_FAIL for listeners.
                if (bIsLogOut == true)
                {
                    if (m_MQManager != null)
                    {
                        m_MQManager.StubDisconnect(m_LogInUser.m_nLogInSMKey);
                    }

                    if (CommUtil.GetModelType() == MODEL_TYPE.MGR)
                    {
                        m_nStatus = SERVICE_STATUS.SERVICE_INVALID;
                    }

                    EventObj notiHeartBeatFailEvtObj = new EventObj();
                    notiHeartBeatFailEvtObj.m_nCommand = EVENT_TYPE.DATA_IS_NEEDED;
                    notiHeartBeatFailEvtObj.m_nSubCommand = SUB_EVENT_TYPE.HEARTBEAT_FAIL;

                    LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, "MESSAGE : Mgmt Heartbeat fail...!!! [Log Out]");

                    OnEvent(notiHeartBeatFailEvtObj);
                }

                // CLIENT_SDK and DECODER builds also heartbeat every extra server marked logged
                // in, using that server's own ID and password.
                if (CommUtil.GetModelType() == MODEL_TYPE.CLIENT_SDK || CommUtil.GetModelType() == MODEL_TYPE.DECODER)
                {
                    for (int i = 0; i < m_LogInUser.m_lstServerInfo.Count; i++)
                    {
                        if (m_LogInUser.m_lstServerInfo[i].m_bLogInOk == true)
                        {
                            nRetCode = m_WebSrvManager.HeartBeat(m_LogInUser.m_lstServerInfo[i].m_nSMKey, m_LogInUser.m_lstServerInfo[i].m_strId,
                                                     m_LogInUser.m_lstServerInfo[i].m_strPassword, m_strClientIP, true);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, "[EXCEPTION] HeartBeatCheck : " + ex.Message, SUB_LOG_TYPE.ERROR);
            }
            finally
            {
                // Released before re-arming, so the next run, 5 s later, can take the lock.
                Monitor.Exit(m_lockSMInfo);

                try
                {
                    if (m_HeartBeatTimer != null)
                    {
                        // Change on a disposed timer throws ObjectDisposedException. The catch
                        // below then rebuilds the timer unless Release has set m_bExit.
                        m_HeartBeatTimer.Change(5000, 0);
                    }

                    // Release blocks on this signal, so it cannot dispose the timer in the middle
                    // of a callback.
                    HeartbeatExitEvent.Set();
                }
                catch (System.Exception)
                {
                    if (m_bExit == false)
                    {
                        m_hHeartbeatExitEvent = new AutoResetEvent(false);
                        m_nHeartBeatFailCnt = 0;

                        TimerCallback heartbeatDeleg = new TimerCallback(HeartBeatCheck);
                        m_HeartBeatTimer = new Timer(heartbeatDeleg, m_hHeartbeatExitEvent, 10000, 0);
                    }
                }
            }
        }

        #region [ MQ Server Interface Function ]
        /// <summary>
        /// Replays PostLogin for the reconnected server with the stored user, group and level.
        /// </summary>
        public void NotifyMOMReconnect(Guid nSMKey)
        {
            try
            {
                Monitor.Enter(m_lockObj);

                m_MQManager.PostLogin(nSMKey, m_UserUID, m_LoginUserGroupUID, m_strGroupLevel);

                if (m_WebSrvManager == null)
                {
                    Monitor.Exit(m_lockObj);
                    return;
                }

                Monitor.Exit(m_lockObj);
            }
            catch (System.Exception ex)
            {
                Monitor.Exit(m_lockObj);

                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, "[EXCEPTION] NotifyMOMReconnect : " + ex.Message, SUB_LOG_TYPE.ERROR);
            }
        }

        /// <summary>
        /// Reacts only to the main login server. Because the status becomes SUSPENDED below, a
        /// second notice returns early and shows no second dialog.
        /// </summary>
        public void NotifyMOMDisconnect(Guid nSMKey)
        {
            if (m_LogInUser.m_nLogInSMKey != nSMKey)
            {
                return;
            }

            if (Status == SERVICE_STATUS.SERVICE_SUSPENDED)
            {
                return;
            }

            LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, string.Format("####[NotifyMOMDisconnect] ERR_CODE : MQ CONNECTION_BROKEN"));

            Status = SERVICE_STATUS.SERVICE_SUSPENDED;

            OneBtnForm oneBtnMsgForm = new OneBtnForm(Language.GetInstance().GetText("IDS_CMS_WARNING"),
                                                      MSG_IMAGE_TYPE.ERR, null);

            oneBtnMsgForm.MessageText = Language.GetInstance().GetText("IDS_CMS_MSG_HEARTBEAT_FAIL1") + "\n" +
                                        Language.GetInstance().GetText("IDS_CMS_MSG_HEARTBEAT_FAIL2") + "(MOM)";

            oneBtnMsgForm.TopMost = true;
            // ShowDialog blocks the calling thread until the user closes the warning. The event
            // below is raised only after that.
            oneBtnMsgForm.ShowDialog();

            // Only the command is set here, with no sub-command, unlike the heartbeat logout
            // event.
            EventObj notiDisconnectEvtObj = new EventObj();
            notiDisconnectEvtObj.m_nCommand = EVENT_TYPE.DATA_IS_NEEDED;

            OnEvent(notiDisconnectEvtObj);
        }
        #endregion

        #region [ External Function ]

        /// <summary>
        /// m_bExit is set first so that timer callbacks running during teardown do not recreate
        /// their timers.
        /// </summary>
        public void Release()
        {
            m_bExit = true;
            ClearInputSink();

            m_ISystemSink = null;

            if (m_ResourceMonitoringTimer != null)
            {
                WaitHandle ResourcesTSMonitoringExitEvent = new AutoResetEvent(false);
                // Dispose(WaitHandle) signals the handle once pending callbacks finish. The wait
                // is capped at 5 s, so Release continues even if a callback hangs.
                m_ResourceMonitoringTimer.Dispose(ResourcesTSMonitoringExitEvent);

                m_ResourceMonitoringTimer = null;

                ResourcesTSMonitoringExitEvent.WaitOne(5000, false);
                ResourcesTSMonitoringExitEvent.Close();
                ResourcesTSMonitoringExitEvent = null;
            }

            if (m_HeartBeatTimer != null)
            {
                // Waits with no timeout for the end of a heartbeat run. If no run has finished
                // since the last wait, this blocks until the next one ends, up to 10 s after Init.
                m_hHeartbeatExitEvent.WaitOne(-1);
                m_HeartBeatTimer.Dispose(m_hHeartbeatExitEvent);

                m_hHeartbeatExitEvent.Close();

                m_HeartBeatTimer = null;
            }

            #region [ SSL NOTICE ]
            if (m_LogInTimer != null)
            {
                m_hLogInTimerEvent.WaitOne(-1);
                m_LogInTimer.Dispose(m_hLogInTimerEvent);

                m_hLogInTimerEvent.Close();

                m_LogInTimer = null;
            }
            #endregion

            if (m_DbMan != null)
            {
                m_DbMan = null;
            }

            if (m_MQManager != null)
            {
                // Sessions are cleared before the reference is dropped, so queue connections do
                // not outlive the manager.
                m_MQManager.ClearAllSession();
                m_MQManager = null;
            }

            if (m_WebSrvManager != null)
            {
                m_WebSrvManager = null;
            }

            if (m_LogInFunc != null)
            {
                m_LogInFunc = null;
            }
        }

        /// <summary>
        /// Sets STARTED, not RUNNING. Heartbeat-forced logout happens only in RUNNING, so these two
        /// methods alone never allow it.
        /// </summary>
        public override int StartService()
        {
            m_nStatus = SERVICE_STATUS.SERVICE_STARTED;

            return 0;
        }

        /// <summary>
        /// STOPPED makes both timer callbacks skip their work without stopping the timers.
        /// </summary>
        public override int StopService()
        {
            m_nStatus = SERVICE_STATUS.SERVICE_STOPPED;

            return 0;
        }

        /// <summary>
        /// Only SYSTEM inputs are accepted, and any other type returns -1. Each accepted call
        /// creates and registers a new sink, which then handles the input.
        /// </summary>
        public override int AcceptInput(IManInput Input)
        {
            if (Input.ManType == MAN_TYPE.SYSTEM)
            {
                m_ISystemSink = new ISystemInputSink(this);

                AddInputSink(m_ISystemSink);

                m_ISystemSink.AcceptInput(Input);
            }
            else
            {
                return -1;
            }

            return 0;
        }
        #endregion
    }
}
