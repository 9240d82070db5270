/*
 * Handles login, screen unlock, assignment-table and related requests for the data manager. Each
 * Req_ method reads its payload from the request's m_lstData and calls either the web service
 * manager or the login helper m_LogInFunc. It writes the outcome into m_nResCode, and most methods
 * then hand the request back through OnResponse or OnResponseEx. The three login requests share
 * one success sequence: take the user and group from m_LogInFunc, refresh m_LogInInfo, save it
 * through m_DbMan, rebuild the payload, register sessions, post the login to m_MQManager and reset
 * heartbeat limits. Unlock and group updates read fields that this sequence fills, such as
 * m_LogInUser, m_LogInUserGroup and the session ID.
 */
using System;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Collections.Generic;
using CommonLib;
using CommonLib.Control;
using CommonLib.Channels;

namespace DllDataMan
{
    public partial class DataMan : CommonLib.IManager.BaseMan
    {
        /// <summary>
        /// Forwards each SDK log to the web service as a CMS log and returns the result of the last
        /// send. An empty list sends nothing and returns 0. Before sending, every log is marked
        /// confirmed and given a source category from its type, so both fields change on the
        /// caller's objects.
        /// </summary>
        public int Req_InsertSDKLog(CommonLib.RequestObj ReqObj)
        {
            int ret = 0;

            foreach (Log log in ReqObj.m_lstData)
            {
                string localTime;		// Log integer value in string form.
                // The time sent is the UTC form of the log's local time, passed through
                // ConvertDateTimeToTimeT and formatted as a decimal string.
                localTime = string.Format("{0}", CommonLib.CommUtil.ConvertDateTimeToTimeT(log.m_tLocalTime.ToUniversalTime()));
                // Because the status is overwritten here, the status argument given to SendCMSLog
                // below is the confirmed value, whatever the caller set.
                log.m_nStatus = CONFIRM_STATUS.STATUS_CONFIRMED;        // Set STATUS_CONFIRMED to m_nStatus
                // Types 3008 and 3009 go to the audit category first, whichever range their value
                // falls in. The remaining tests use exclusive bounds between LOG_RANGE_VALUE
                // members. A type equal to a boundary value, or at or above 7000, matches none of
                // them and keeps the m_nSourceType it arrived with.
                if ((int)log.m_nType == 3008 ||
                    (int)log.m_nType == 3009)
                    log.m_nSourceType = (ulong)LOG_RANGE_VALUE.LOG_SUB_AUDIT;
                else if ((uint)log.m_nType > (uint)LOG_RANGE_VALUE.LOG_SUB_AUDIT && (uint)log.m_nType < (uint)LOG_RANGE_VALUE.LOG_SUB_ALERT)
                    log.m_nSourceType = (ulong)LOG_RANGE_VALUE.LOG_SUB_AUDIT;
                else if ((uint)log.m_nType > (uint)LOG_RANGE_VALUE.LOG_SUB_SYSTEM && (uint)log.m_nType < (uint)LOG_RANGE_VALUE.LOG_SUB_AUDIT)
                    log.m_nSourceType = (ulong)LOG_RANGE_VALUE.LOG_SUB_SYSTEM;
                else if ((uint)log.m_nType > (uint)LOG_RANGE_VALUE.LOG_SUB_ALERT && (uint)log.m_nType < (uint)LOG_RANGE_VALUE.LOG_SUB_ALL)
                    log.m_nSourceType = (ulong)LOG_RANGE_VALUE.LOG_SUB_ALERT;
                else if ((uint)log.m_nType > (uint)LOG_RANGE_VALUE.LOG_SUB_ALL && (uint)log.m_nType < (uint)LOG_RANGE_VALUE.LOG_SUB_SMART)
                    log.m_nSourceType = (ulong)LOG_RANGE_VALUE.LOG_SUB_ALL;
                else if ((uint)log.m_nType > (uint)LOG_RANGE_VALUE.LOG_SUB_SMART && (uint)log.m_nType < 7000)
                    log.m_nSourceType = (ulong)LOG_RANGE_VALUE.LOG_SUB_SMART;

                // Each send overwrites ret, so an earlier failure is lost if a later log succeeds.
                ret = m_WebSrvManager.SendCMSLog((uint)(log.m_nType)
                                               , log.m_nSourceType
                                               , log.Uuid
                                               , log.m_DeviceUuid
                                               , log.m_strName
                                               , log.m_strUser
                                               , log.m_strKeyword
                                               , log.m_strDescription
                                               , localTime
                                               , (UInt64)log.m_nStatus
                                               , (UInt64)log.m_nResCode
                                               );
                // After the loop this holds the last log's result only. ReqObj is not passed to
                // OnResponse; the caller gets ret directly.
                ReqObj.m_nResCode = (RES_CODE)ret;
            }
            return ret;
        }

        /// <summary>
        /// Sends a test email built from the first payload item only. The type check uses exact
        /// type equality, so an object of a subclass of Email is refused with INVALID_SERVER.
        /// </summary>
        public int Req_EmailTest(CommonLib.RequestObj ReqObj)
        {
            if (ReqObj.m_lstData == null)
                return INVALID_SERVER;
            if (ReqObj.m_lstData[0].GetType() != typeof(Email))
                return INVALID_SERVER;

            Email email = (Email)ReqObj.m_lstData[0];
            ReqObj.m_nResCode = (RES_CODE)m_WebSrvManager.EmailTest(email);
            return OnResponse(ReqObj);
        }

        /// <summary>
        /// Updates each payload object on the web service in turn. A failure stores its code in
        /// m_nResCode but does not stop the loop, and a later success does not clear it, so the
        /// response carries the last failure seen.
        /// </summary>
        public int Req_UpdateUserGroup(CommonLib.RequestObj ReqObj)
        {
            int ret = 0;
            if (ReqObj.m_lstData == null)
                return INVALID_SERVER;

            foreach (BaseObj obj in ReqObj.m_lstData)
            {
                ret = m_WebSrvManager.UpdateUnit(obj);
                if (ret == (int)RES_CODE.RES_CODE_SUCCESS)
                {
                    // When the updated object has the logged-in group's Uuid, the cached
                    // m_LogInUserGroup is replaced from it; the cast assumes such an object is a
                    // UserGroup.
                    if (obj.Uuid == m_LogInUserGroup.Uuid)
                    {
                        m_LogInUserGroup = ((UserGroup)obj).Copy();
                    }
                }
                else
                {
                    ReqObj.m_nResCode = (RES_CODE)ret;
                }
            }
            return OnResponse(ReqObj);
        }

        public int Req_UpdateSiteAssign(CommonLib.RequestObj ReqObj)
        {
            // Only the first payload item is used. Its channel node Guids are turned into strings,
            // because UpdateSiteAssignTable takes string identifiers.
            SiteTableInfo siteTableInfo = (SiteTableInfo)ReqObj.m_lstData[0];
            List<string> tempNodeGuidList = new List<string>();
            foreach (SiteTableInfo.ChannelAssignInfo assignInfo in siteTableInfo.ChannelNodeList)
            {
                tempNodeGuidList.Add(assignInfo.ChannelNodeGuid.ToString());
            }

            // The assignment is made under ParentNodeGuid, and Operation is passed through
            // unchanged.
            int nResult = m_WebSrvManager.UpdateSiteAssignTable(siteTableInfo.ParentNodeGuid, tempNodeGuidList, siteTableInfo.Operation);
            ReqObj.m_nResCode = (RES_CODE)nResult;

            return OnResponse(ReqObj);
        }

        public int Req_UpdateUserGroupAssign(CommonLib.RequestObj ReqObj)
        {
            // Same conversion as Req_UpdateSiteAssign, but the target is keyed by the item's own
            // Uuid instead of ParentNodeGuid and goes to the user group assignment table.
            SiteTableInfo siteTableInfo = (SiteTableInfo)ReqObj.m_lstData[0];
            List<string> tempNodeGuidList = new List<string>();
            foreach (SiteTableInfo.ChannelAssignInfo assignInfo in siteTableInfo.ChannelNodeList)
            {
                tempNodeGuidList.Add(assignInfo.ChannelNodeGuid.ToString());
            }

            int nResult = m_WebSrvManager.UpdateUserGroupAssignTable(siteTableInfo.Uuid, tempNodeGuidList, siteTableInfo.Operation);
            ReqObj.m_nResCode = (RES_CODE)nResult;
            return OnResponse(ReqObj);
        }

        //같은 Subject에 속하는 Channel들을 Default User Group에 할당함
        //DevAss는 DefKey이고 상위 Ancestor가 Default SiteTable에 존재하면 됨.
        public void AssignSiteToUserGroupByChannel(SiteTableInfo siteTableInfo)
        {
            // The default site table supplies the ancestry of each requested channel. The current
            // table, chosen by the request's Uuid, is only read here.
            SiteTable defaultSiteTable = m_DataCenter.GetSiteTable(DEF_VALUE.DEFAULT_SITE_UID);
            SiteTable currentSiteTable = m_DataCenter.GetSiteTable(siteTableInfo.Uuid);
            List<SiteTable.ChannelNode> channelNodes = new List<SiteTable.ChannelNode>();
            foreach (SiteTableInfo.ChannelAssignInfo channelInfo in siteTableInfo.ChannelNodeList)
            {
                // The list is reused for each channel, so it has to be cleared or the ancestors of
                // earlier channels would be checked again.
                channelNodes.Clear();
                SiteTable.ChannelNode channelNode = defaultSiteTable.GetNode(channelInfo.ChannelNodeGuid);
                // Collection starts at the channel's parent, so the channel node itself is never
                // added. The list comes back ordered from nearest parent to topmost ancestor.
                FindParentNodes(defaultSiteTable, channelNode.m_LParentUuid, ref channelNodes);
                // Walking backwards raises each node's event after the events for its own
                // ancestors. Example: for the list [parent, grandparent], the grandparent is
                // handled first.
                for (int i = channelNodes.Count - 1; i >= 0; i--)	//too up to down
                {
                    // Only ancestors missing from the current table produce events; ones it
                    // already holds are skipped.
                    if (currentSiteTable.GetNode(channelNodes[i].m_Uuid) == null)
                    {
                        SiteTableInfo tempSiteTableInfo = new SiteTableInfo();
                        tempSiteTableInfo.ChannelNodeList = new List<SiteTableInfo.ChannelAssignInfo>();
                        tempSiteTableInfo.Operation = SiteTableInfo.OPERATION.ADD;
                        tempSiteTableInfo.Uuid = siteTableInfo.Uuid;
                        tempSiteTableInfo.ParentNodeGuid = channelNodes[i].m_LParentUuid;
                        SiteTableInfo.ChannelAssignInfo tempChannelAssignInfo = new SiteTableInfo.ChannelAssignInfo();
                        tempChannelAssignInfo.ChannelNodeGuid = channelNodes[i].m_Uuid;
                        tempChannelAssignInfo.ChannelType = channelNodes[i].m_nChannelType;
                        tempSiteTableInfo.ChannelNodeList.Add(tempChannelAssignInfo);
                        //add site assign table to std mq event
                        EventObj eo = new EventObj();
                        // The node is not added directly. Each missing ancestor becomes a one-node
                        // ADD request under its own parent, wrapped in a REPEATER event with the
                        // site-assign subcommand and transaction ID and passed to OnEvent. One
                        // event is raised per missing ancestor.
                        eo.m_nCommand = EVENT_TYPE.REPEATER;
                        eo.m_nSubCommand = SUB_EVENT_TYPE.EVT_UPDATE_SITE_ASSIGN;
                        eo.m_nParam = (int)DATABASE_TRANS_ID.DTID_SITEASSIGN_CHANNEL_ADD;
                        eo.m_lstData.Add(tempSiteTableInfo);
                        OnEvent(eo);
                    }
                }
            }
        }

        public void FindParentNodes(SiteTable siteTable, Guid channelParentGuid, ref List<SiteTable.ChannelNode> nodes)
        {
            // Adds the node for channelParentGuid, then recurses on that node's parent, stopping
            // at the first Guid the table has no node for. The list is filled nearest ancestor
            // first, and the recursion depth equals the chain length.
            SiteTable.ChannelNode channelNode = siteTable.GetNode(channelParentGuid);
            if (channelNode == null)
                return;
            nodes.Add(channelNode);
            FindParentNodes(siteTable, channelNode.m_LParentUuid, ref nodes);
        }

        public int Req_UpdateLayoutAssign(CommonLib.RequestObj ReqObj)
        {
            LayoutTableInfo layoutTableInfo = (LayoutTableInfo)ReqObj.m_lstData[0];

            int nResult = 0;
            // With ADD, each node is sent with its parent in a map keyed by the node Guid string,
            // so a node listed twice keeps only its last parent. Any other Operation is treated as
            // deletion and sends only the node Guids.
            if (layoutTableInfo.Operation == LayoutTableInfo.OPERATION.ADD)
            {
                Dictionary<string, string> tempNodeGuidDic = new Dictionary<string, string>();
                foreach (LayoutTableInfo.LayoutAssignInfo assignInfo in layoutTableInfo.LayoutAssignList)
                {
                    tempNodeGuidDic[assignInfo.NodeGuid.ToString()] = assignInfo.ParentNodeGuid.ToString();
                }
                nResult = m_WebSrvManager.UpdateLayoutAssignTable(layoutTableInfo.Uuid, tempNodeGuidDic);
            }
            else
            {
                List<string> tempNodeList = new List<string>();
                foreach (LayoutTableInfo.LayoutAssignInfo assignInfo in layoutTableInfo.LayoutAssignList)
                {
                    tempNodeList.Add(assignInfo.NodeGuid.ToString());
                }
                nResult = m_WebSrvManager.DeleteLayoutAssignTable(layoutTableInfo.Uuid, tempNodeList);
            }
            ReqObj.m_nResCode = (RES_CODE)nResult;
            return OnResponse(ReqObj);
        }

        /// <summary>
        /// Gets or releases PTZ authority for each payload item, finding the server key from the
        /// item's Uuid with FindSMKey. Results go into each item's m_resCode, not
        /// ReqObj.m_nResCode. The same ReqObj is returned without OnResponse, and other subcommands
        /// return it untouched.
        /// </summary>
        public CommonLib.RequestObj Req_PtzAuthority(CommonLib.RequestObj ReqObj)
        {
            int nResult = 0;
            if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.GET_PTZ_AUTHORITY)
            {
                foreach (PtzAuthority ptzAuthority in ReqObj.m_lstData)
                {
                    Guid smKey = FindSMKey(ptzAuthority.Uuid);
                    nResult = m_WebSrvManager.GetPTZAuthority(smKey, ptzAuthority.Uuid);
                    ptzAuthority.m_resCode = (RES_CODE)nResult;
                }
            }
            else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.RELEASE_PTZ_AUTHORITY)
            {
                foreach (PtzAuthority ptzAuthority in ReqObj.m_lstData)
                {
                    Guid smKey = FindSMKey(ptzAuthority.Uuid);
                    nResult = m_WebSrvManager.ReleasePTZAuthority(smKey, ptzAuthority.Uuid);
                    ptzAuthority.m_resCode = (RES_CODE)nResult;
                }
            }
            return ReqObj;
        }

        public int Req_UIUNLOCK(CommonLib.RequestObj ReqObj)
        {
            // Forcing is chosen only by the UI_UNLOCK_FORCE subcommand. The unlock applies to the
            // request's screen ID.
            bool bForce = false;
            if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.UI_UNLOCK_FORCE)
                bForce = true;

            ReqObj.m_nResCode = (RES_CODE)m_LogInFunc.UIUnlock(bForce, ReqObj.m_nScreenID);
            // An invalid password skips the session refresh and just responds. Every other result,
            // not only success, goes on to the steps below.
            if (ReqObj.m_nResCode != RES_CODE.RES_CODE_INVALID_PASSWORD)
            {
                // A locked account becomes a LOGOUT event with parameter 17 and the locked code.
                // The method returns OnEvent's result and sends no response for the request.
                if (ReqObj.m_nResCode == RES_CODE.RES_CODE_ACCOUNT_LOCKED)
                {
                    EventObj eo = new EventObj();
                    eo.m_nCommand = EVENT_TYPE.LOGOUT;
                    eo.m_nParam = 17;
                    eo.m_nResCode = RES_CODE.RES_CODE_ACCOUNT_LOCKED;
                    return OnEvent(eo);
                }
                // The session ID and plain password are copied from m_LogInFunc into this object's
                // fields. The web service session for m_LogInUser's server key then gets the new
                // session name and ID.
                m_strSessionID = m_LogInFunc.GetSessionID();
                m_strPlainPassword = m_LogInFunc.m_strPlainPassword;
                string strSessionName = m_LogInFunc.GetSessionName();
                m_WebSrvManager.SetSessionInfo(m_LogInUser.m_nLogInSMKey, strSessionName, m_strSessionID);
            }
            return OnResponseEx(ReqObj);
        }

        public void SetLicenseStatus(LICENSE_FEATURE_ID nFeatureID, LICENSE_CAP nCapability)
        {
            // Capability bits switched on in the INI settings are ORed into the server-reported
            // capability before it is stored. Example: with CONFIG_REGISTER_MORE_MG on,
            // REGISTER_MORE_MG is set even if the server did not report it. Bits are only added,
            // never removed.
            LICENSE_CAP nExtraCap = 0;
            if (INI_VALUE.CONFIG_REGISTER_MORE_MG)
                nExtraCap |= LICENSE_CAP.REGISTER_MORE_MG;
            if (INI_VALUE.CONFIG_REGISTER_MORE_FREE_NIW)
                nExtraCap |= LICENSE_CAP.REGISTER_MORE_FREE_NIW;
            nCapability |= nExtraCap;
            LicenseHandler.SetLicense(nFeatureID, nCapability);
        }

        public int Req_LogInWithLogInInfo(CommonLib.RequestObj ReqObj)
        {
            // Without local system info this login fails with INVALID_SERVER and sends no
            // response.
            SystemInfo systemInfo = m_DbMan.GetSystemInfo();
            if (systemInfo == null)
            {
                return INVALID_SERVER;
            }
            LogInInfo logInInfo = (LogInInfo)ReqObj.m_lstData[0];
            // The supplied port is kept because, with SSL on, the registry stores it instead of
            // the port m_LogInFunc reports.
            uint nOrgPort = logInInfo.m_nPort;
            m_LogInFunc.SetServerInfo(logInInfo.m_IsLocalAccess == 0 ? false : true, logInInfo.m_strAddress, (int)logInInfo.m_nPort);
            m_LogInFunc.SetMulticastInfo(logInInfo.m_bMulticast);
            m_LogInFunc.m_bSaveID = false;

            // The user ID is cleared and saving is off, so no ID from an earlier login stays set
            // on m_LogInFunc.
            m_LogInFunc.SetLogInUserID("");
            ReqObj.m_nResCode = (RES_CODE)m_LogInFunc.LogInWithLogInInfo(systemInfo, logInInfo);
            // The lock time is copied back to the caller's object whatever the result.
            logInInfo.m_nLockTime = m_LogInFunc.m_nLockTime;
            if (ReqObj.m_nResCode == RES_CODE.RES_CODE_SUCCESS)
            {
                m_nStatus = SERVICE_STATUS.SERVICE_STATUS_NORMAL;
                // A success without a user returns INVALID_SERVER with no response, although
                // m_nStatus has already been set to normal.
                if (m_LogInFunc.m_LogInUser == null)
                {
                    return INVALID_SERVER;
                }

                // The fields below read m_LogInUser, so it has to be taken from m_LogInFunc first.
                m_LogInUserGroup = m_LogInFunc.m_LogInUserGroup.Copy();
                m_LogInUser = m_LogInFunc.m_LogInUser.Copy();

                // m_LogInInfo is refreshed from the values m_LogInFunc reports after login, not
                // from the request.
                m_LogInInfo.m_strAddress = m_LogInFunc.GetServerIp();
                m_LogInInfo.m_strID = m_LogInUser.Name;
                m_LogInInfo.m_strPassword = m_LogInUser.m_strPassword;
                m_LogInInfo.m_nPort = (uint)m_LogInFunc.GetServerPort();
                m_LogInInfo.m_IsSaveID = m_LogInFunc.m_bSaveID == true ? 1U : 0U;
                m_LogInInfo.m_IsAutoLogIn = m_LogInFunc.m_bAutoLogin == true ? 1U : 0U;
                m_LogInInfo.m_IsLocalAccess = m_LogInFunc.IsLocalMode() == true ? 1U : 0U;
                m_LogInInfo.m_bMulticast = m_LogInFunc.IsMulticast();
                m_LogInInfo.m_nSMSelectedType = logInInfo.m_nSMSelectedType;
                m_LogInInfo.m_nLockTime = m_LogInFunc.m_nLockTime;
                // The feature ID recorded here comes from the request, while SetLicenseStatus uses
                // the ID that m_LogInFunc reports.
                m_LogInInfo.m_nLicenseFeatureID = logInInfo.m_nLicenseFeatureID;
                SetLicenseStatus((LICENSE_FEATURE_ID)m_LogInFunc.GetLicenseFeatureID(), (LICENSE_CAP)m_LogInFunc.GetLicenseCap());
                m_strClientIP = m_LogInFunc.GetClientIP();
                m_strPlainPassword = m_LogInFunc.m_strPlainPassword;
                // Overwrites the user password set above, so the saved LogInInfo holds the plain
                // password.
                m_LogInInfo.m_strPassword = m_strPlainPassword;
                m_DbMan.InsertLogInInfo(m_LogInInfo);

                // The response payload order is group, user, info; m_nParam carries the viewer
                // selected during login.
                ReqObj.m_lstData.Clear();
                ReqObj.m_lstData.Add(m_LogInUserGroup);
                ReqObj.m_lstData.Add(m_LogInUser);
                ReqObj.m_lstData.Add(m_LogInInfo);

                ReqObj.m_nParam = m_LogInFunc.m_SelectedViewer;

                m_nLogInUserUID = m_LogInUser.Uuid;

                m_UserUID = m_nLogInUserUID;
                m_LoginUserGroupUID = m_LogInUserGroup.Uuid;
                //IP, 사용자ID, 비번, 이름
                ADD_SMSessions();

                // Unlike Req_LogIn, m_strGroupLevel is not reset here, so PostLogin receives
                // whatever value it already held.
                m_MQManager.PostLogin(m_LogInUser.m_nLogInSMKey, m_UserUID, m_LoginUserGroupUID, m_strGroupLevel);
                // Heartbeat 정보 갱신
                SetHeartBeatInfo();

                // On this path the registry is written only after success. With SSL option 0 the
                // port from m_LogInFunc is stored; otherwise the port first supplied.
                CommUtil.SetRegValueEx("COMMON", "SMAddress", m_LogInFunc.GetServerIp());
                if (m_LogInFunc.GetSSLOption() == 0)
                    CommUtil.SetRegValueEx("COMMON", "SMPort", System.Convert.ToString(m_LogInFunc.GetServerPort()));
                else
                    CommUtil.SetRegValueEx("COMMON", "SMPort", System.Convert.ToString(nOrgPort));
            }
            return OnResponseEx(ReqObj);
        }

        /// <summary>
        /// Logs in to one server described by smInfo with a new LoginFunc, leaving m_LogInFunc and
        /// the cached login user untouched. m_bLogInOk starts false and is set true only after the
        /// session is set up, so any early return leaves it false. Returns the raw login result, or
        /// INVALID_SERVER when success comes without a user.
        /// </summary>
        public int LogInWithSMInfo(ref User.ServerInfo smInfo, bool bErrorPopup)
        {
            int nResult = 0;
            LoginFunc smLogInFunc = new LoginFunc(m_MQManager, new CommonLib.IManager.DeleRequestEx(this.RequestEx));
            UserGroup smUserGroup = new UserGroup(Guid.Empty, Guid.Empty);
            LogInInfo smLogInInfo = new LogInInfo();
            smLogInFunc.SetServerInfo(false, smInfo.m_strServerIp, smInfo.m_nServerPort);
            smLogInFunc.SetMulticastInfo(false);
            smLogInFunc.m_bSaveID = false;
            smLogInFunc.SetLogInUserID("");
            smInfo.m_bLogInOk = false;

            string strErrorMessage = "";
            // strErrorMessage is filled by the login and used only in the failure log below.
            nResult = smLogInFunc.LogInWithSMInfo(ref smInfo, bErrorPopup, ref strErrorMessage);
            if (nResult == (int)RES_CODE.RES_CODE_SUCCESS)
            {
                if (smLogInFunc.m_LogInUser == null)
                {
                    return INVALID_SERVER;
                }

                string strSessionID = smLogInFunc.GetSessionID();
                string strSessionName = smLogInFunc.GetSessionName();
                User smUser = new User(Guid.Empty, Guid.Empty);
                smUser = smLogInFunc.m_LogInUser.Copy();
                smUserGroup = smLogInFunc.m_LogInUserGroup.Copy();

                smLogInInfo.m_strAddress = smLogInFunc.GetServerIp();
                smLogInInfo.m_strID = smUser.Name;
                smLogInInfo.m_strPassword = smUser.m_strPassword;
                smLogInInfo.m_nPort = (uint)smLogInFunc.GetServerPort();
                smLogInInfo.m_IsSaveID = smLogInFunc.m_bSaveID == true ? 1U : 0U;
                smLogInInfo.m_IsAutoLogIn = smLogInFunc.m_bAutoLogin == true ? 1U : 0U;
                smLogInInfo.m_IsLocalAccess = smLogInFunc.IsLocalMode() == true ? 1U : 0U;
                smLogInInfo.m_bMulticast = smLogInFunc.IsMulticast();
                smLogInInfo.m_nLockTime = smLogInFunc.m_nLockTime;
                // As in the other login paths, the plain password replaces the user password
                // copied just above.
                smLogInInfo.m_strPassword = smLogInFunc.m_strPlainPassword;

                Dele_WebServCallBack webServCallBack = new Dele_WebServCallBack(CallBackFromWebServMan);
                // The web session is registered under DEFAULT_SM_KEY, while PostLogin below uses
                // smInfo.m_nSMKey. Web service callbacks go to CallBackFromWebServMan.
                m_WebSrvManager.AddWebSession(DEFAULT_SM_KEY);
                m_WebSrvManager.SetWebSessionInfo(DEFAULT_SM_KEY, webServCallBack, m_MQManager, strSessionName, strSessionID, smUser.Name, smLogInInfo.m_strPassword, smUserGroup.Uuid, smUser.Uuid);
                m_WebSrvManager.SetWebServerInfo(DEFAULT_SM_KEY, smLogInInfo.m_strAddress, (int)smLogInInfo.m_nPort);
                m_WebSrvManager.SetWebServerSSLInfo(DEFAULT_SM_KEY, smLogInFunc.GetSSLOption());

                string strGroupLevel = "";
                // An empty group level is posted for this server's login.
                m_MQManager.PostLogin(smInfo.m_nSMKey, smUser.Uuid, smUserGroup.Uuid, strGroupLevel);
                // Heartbeat 정보 갱신
                SetHeartBeatInfo();
                smInfo.m_bLogInOk = true;

                if (CommUtil.GetModelType() == MODEL_TYPE.NEW_MONITOR)
                {
                    // Only the NEW_MONITOR model saves the session ID, under CONSOLE with a key
                    // made of "SessionID:" and the server key.
                    CommUtil.SetRegValueEx("CONSOLE", "SessionID:" + smInfo.m_nSMKey, strSessionID);
                }
            }
            else if (CommUtil.GetModelType() == MODEL_TYPE.NEW_MONITOR)
            {
                // On failure, only the NEW_MONITOR model writes a LOGIN_FAIL log with sub type
                // 1000 whose description holds the server IP, port and error message. It goes
                // straight to the log manager's input sink and is dropped when no sink exists.
                EventObj logEvent = new EventObj();
                logEvent.m_nCommand = EVENT_TYPE.EVT_LOG;
                Log log = new Log(LOG_TYPE.LOGIN_FAIL);
                log.m_nSubLogType = 1000;
                log.m_strDescription = string.Format("[ServerIP : {0}:{1}] {2}", smInfo.m_strServerIp, smInfo.m_nServerPort, strErrorMessage);
                logEvent.m_lstData.Add(log);
                CommonLib.IManager.IManInputSink inputSink = GetInputSink(MAN_TYPE.LOG_MAN);
                if (inputSink != null)
                {
                    inputSink.OnEvent(logEvent);
                }
            }
            return nResult;
        }

        public void SetHeartBeatInfo()
        {
            // Resets the failure counter, then sets the allowed consecutive failures and whether
            // session recovery is on. Both auto-login branches give the same defaults: no recovery
            // and 5.
            m_nHeartBeatFailCnt = 0;
            if (m_LogInInfo.m_IsAutoLogIn != 0)
            {
                m_bRecoverSession = false;
                m_nMaxHeartbeatFailCnt = 5;
            }
            else
            {
                m_bRecoverSession = false;
                m_nMaxHeartbeatFailCnt = 5;
            }

            // A positive RECOVER_SESSION_TIME turns recovery on and is divided by 5000 with
            // integer division. The clamp below keeps the result in 5..24. Examples: 60000 gives
            // 12; 10000 gives 2, raised to 5; 200000 gives 40, cut to 24.
            if (INI_VALUE.RECOVER_SESSION_TIME > 0)
            {
                m_bRecoverSession = true;
                m_nMaxHeartbeatFailCnt = INI_VALUE.RECOVER_SESSION_TIME / 5000;
            }

            if (m_nMaxHeartbeatFailCnt < 5)
                m_nMaxHeartbeatFailCnt = 5;
            if (m_nMaxHeartbeatFailCnt > 24)
                m_nMaxHeartbeatFailCnt = 24;
        }

        public int Req_LogIn(CommonLib.RequestObj ReqObj)
        {
            // systemInfo may be null here. It is still passed on, and only the update and
            // layout-clearing steps check it.
            SystemInfo systemInfo = m_DbMan.GetSystemInfo();
            uint nOrgPort = 0;
            string strOldAddr = "";
            bool bOpenLogIn = false;
            // An explicit login needs the first item to be exactly a LogInInfo. Otherwise the
            // stored m_LogInInfo drives a saved or auto login.
            if (ReqObj.m_lstData.Count > 0)
            {
                if (ReqObj.m_lstData[0].GetType() == typeof(LogInInfo))
                    bOpenLogIn = true;
            }
            if (bOpenLogIn)
            {
                // The previously registered server address is read before login so that a change
                // of server can be detected afterwards.
                strOldAddr = CommUtil.GetRegValueEx("COMMON", "SMAddress");
                // The request's object becomes m_LogInInfo itself, so the refreshes below also
                // change the caller's instance.
                m_LogInInfo = (LogInInfo)ReqObj.m_lstData[0];
                nOrgPort = m_LogInInfo.m_nPort;
                m_LogInFunc.SetServerInfo(m_LogInInfo.m_IsLocalAccess == 0 ? false : true, m_LogInInfo.m_strAddress, (int)m_LogInInfo.m_nPort);
                m_LogInFunc.SetMulticastInfo(m_LogInInfo.m_bMulticast);
                m_LogInFunc.m_bSaveID = false;
                m_LogInFunc.SetLogInUserID("");
                ReqObj.m_nResCode = (RES_CODE)m_LogInFunc.LogInWithLogInInfo(systemInfo, m_LogInInfo);
                m_LogInInfo.m_nLockTime = m_LogInFunc.m_nLockTime;
            }
            else
            {
                strOldAddr = CommUtil.GetRegValueEx("COMMON", "SMAddress");
                nOrgPort = m_LogInInfo.m_nPort;
                m_LogInFunc.SetServerInfo(m_LogInInfo.m_IsLocalAccess == 0 ? false : true, m_LogInInfo.m_strAddress, (int)m_LogInInfo.m_nPort);
                m_LogInFunc.SetMulticastInfo(m_LogInInfo.m_bMulticast);
                // With a saved ID and auto-login set, AutoLogIn uses the stored ID and password.
                // Otherwise the stored ID is set and LogIn is called; the local and remote
                // branches do the same.
                if (m_LogInInfo.m_IsSaveID == 1)
                {
                    m_LogInFunc.m_bSaveID = true;

                    if (m_LogInInfo.m_IsAutoLogIn == 1)
                    {
                        m_LogInFunc.SetLogInUserID(m_LogInInfo.m_strID);
                        ReqObj.m_nResCode = (RES_CODE)m_LogInFunc.AutoLogIn(m_LogInInfo.m_strAddress, (int)m_LogInInfo.m_nPort
                                                , m_LogInInfo.m_strID
                                                , m_LogInInfo.m_strPassword
                                                , systemInfo
                                                );
                    }
                    else
                    {
                        if (m_LogInInfo.m_IsLocalAccess != 0)
                        {
                            m_LogInFunc.SetLogInUserID(m_LogInInfo.m_strID);
                            ReqObj.m_nResCode = (RES_CODE)m_LogInFunc.LogIn(systemInfo);
                        }
                        else
                        {
                            m_LogInFunc.SetLogInUserID(m_LogInInfo.m_strID);
                            ReqObj.m_nResCode = (RES_CODE)m_LogInFunc.LogIn(systemInfo);
                        }
                    }
                }
                else
                {
                    // Without a saved ID, the user ID is cleared before LogIn.
                    m_LogInFunc.m_bSaveID = false;
                    m_LogInFunc.SetLogInUserID("");
                    ReqObj.m_nResCode = (RES_CODE)m_LogInFunc.LogIn(systemInfo);
                }
            }

            // main에 보낼 필요없음으로 여기서 처리
            if (ReqObj.m_nResCode == RES_CODE.RES_CODE_SUCCESS)
            {
                m_nStatus = SERVICE_STATUS.SERVICE_STATUS_NORMAL;	// SM-2K
                // A success with no user returns INVALID_SERVER and skips both the response and
                // the registry update.
                if (m_LogInFunc.m_LogInUser == null)
                {
                    return INVALID_SERVER;
                }

                m_LogInUserGroup = m_LogInFunc.m_LogInUserGroup.Copy();
                m_LogInUser = m_LogInFunc.m_LogInUser.Copy();

                m_LogInInfo.m_strAddress = m_LogInFunc.GetServerIp();
                m_LogInInfo.m_strID = m_LogInUser.Name;
                m_LogInInfo.m_strPassword = m_LogInUser.m_strPassword;
                m_LogInInfo.m_nPort = (uint)m_LogInFunc.GetServerPort();
                m_LogInInfo.m_IsSaveID = m_LogInFunc.m_bSaveID == true ? 1U : 0U;
                m_LogInInfo.m_IsAutoLogIn = m_LogInFunc.m_bAutoLogin == true ? 1U : 0U;
                m_LogInInfo.m_IsLocalAccess = m_LogInFunc.IsLocalMode() == true ? 1U : 0U;
                m_LogInInfo.m_bMulticast = m_LogInFunc.IsMulticast();
                m_strClientIP = m_LogInFunc.GetClientIP();
                m_strPlainPassword = m_LogInFunc.m_strPlainPassword;
                m_LogInInfo.m_strPassword = m_strPlainPassword;
                // On this path the feature ID stored in m_LogInInfo comes from m_LogInFunc.
                m_LogInInfo.m_nLicenseFeatureID = m_LogInFunc.GetLicenseFeatureID();
                SetLicenseStatus((LICENSE_FEATURE_ID)m_LogInFunc.GetLicenseFeatureID(), (LICENSE_CAP)m_LogInFunc.GetLicenseCap());

                if (systemInfo != null)
                {
                    m_DbMan.UpdateSystemInfo(systemInfo);
                }

                m_DbMan.InsertLogInInfo(m_LogInInfo);

                ReqObj.m_lstData.Clear();
                ReqObj.m_lstData.Add(m_LogInUserGroup);
                ReqObj.m_lstData.Add(m_LogInUser);
                ReqObj.m_lstData.Add(m_LogInInfo);

                ReqObj.m_nParam = m_LogInFunc.m_SelectedViewer;

                m_nLogInUserUID = m_LogInUser.Uuid;
                m_UserUID = m_nLogInUserUID;
                m_LoginUserGroupUID = m_LogInUserGroup.Uuid;
                // The group level is reset to empty before PostLogin.
                m_strGroupLevel = "";
                //IP, 사용자ID, 비번, 이름
                ADD_SMSessions();
                m_MQManager.PostLogin(m_LogInUser.m_nLogInSMKey, m_UserUID, m_LoginUserGroupUID, m_strGroupLevel);

                // Heartbeat 정보 갱신
                SetHeartBeatInfo();

                // When an explicit LogInInfo led to a server address different from the registered
                // one, every locally stored layout is deleted, so none carry over to the new
                // server.
                if (bOpenLogIn && systemInfo != null && strOldAddr != m_LogInInfo.m_strAddress)
                {
                    List<BaseConfig> list = m_DbMan.SelectLayoutList();
                    if (list != null)
                    {
                        foreach (BaseConfig config in list)
                        {
                            m_DbMan.DeleteLayout(config.Uuid);
                        }
                    }
                }
            }

            // Runs after failures too, so the registry then receives whatever address m_LogInFunc
            // holds. The port follows the same SSL rule as in Req_LogInWithLogInInfo.
            if (CommUtil.GetModelType() != MODEL_TYPE.STREAMING_SERVER)
            {
                CommUtil.SetRegValueEx("COMMON", "SMAddress", m_LogInFunc.GetServerIp());
                if (m_LogInFunc.GetSSLOption() == 0)
                    CommUtil.SetRegValueEx("COMMON", "SMPort", System.Convert.ToString(m_LogInFunc.GetServerPort()));
                else
                    CommUtil.SetRegValueEx("COMMON", "SMPort", System.Convert.ToString(nOrgPort));
            }

            return OnResponseEx(ReqObj);
        }

        // SM을 직접 선택하는 방식으로 변경
        public int Req_OpenLogIn(CommonLib.RequestObj ReqObj)
        {
            // A missing or empty payload returns -1 without a response.
            if (ReqObj.m_lstData == null || ReqObj.m_lstData.Count <= 0)
                return -1;
            // The request's LogInInfo becomes m_LogInInfo, and multicast is forced off for this
            // login.
            m_LogInInfo = (LogInInfo)ReqObj.m_lstData[0];
            m_LogInFunc.SetServerInfo(m_LogInInfo.m_IsLocalAccess == 0 ? false : true, m_LogInInfo.m_strAddress, (int)m_LogInInfo.m_nPort);
            m_LogInFunc.SetMulticastInfo(false);
            m_LogInFunc.m_bSaveID = false;

            m_LogInFunc.SetLogInUserID(m_LogInInfo.m_strID);
            ReqObj.m_nResCode = (RES_CODE)m_LogInFunc.OpenLogIn(m_LogInInfo.m_strAddress, (int)m_LogInInfo.m_nPort, m_LogInInfo.m_strID, m_LogInInfo.m_strPassword);
            m_LogInInfo.m_nLockTime = m_LogInFunc.m_nLockTime;

            if (ReqObj.m_nResCode == RES_CODE.RES_CODE_SUCCESS)
            {
                m_nStatus = SERVICE_STATUS.SERVICE_STATUS_NORMAL;	// SM-2K
                // A missing user is allowed when the supplied info has auto-login set. m_LogInUser
                // then keeps the user from the previous login, and the fields below read from it.
                if (m_LogInFunc.m_LogInUser == null && m_LogInInfo.m_IsAutoLogIn == 0)
                {
                    return INVALID_SERVER;
                }

                m_LogInUserGroup = m_LogInFunc.m_LogInUserGroup.Copy();
                if (m_LogInFunc.m_LogInUser != null)
                {
                    m_LogInUser = m_LogInFunc.m_LogInUser.Copy();
                }

                m_LogInInfo.m_strAddress = m_LogInFunc.GetServerIp();
                m_LogInInfo.m_strID = m_LogInUser.Name;
                m_LogInInfo.m_strPassword = m_LogInUser.m_strPassword;
                m_LogInInfo.m_nPort = (uint)m_LogInFunc.GetServerPort();
                m_LogInInfo.m_IsSaveID = m_LogInFunc.m_bSaveID == true ? 1U : 0U;
                m_LogInInfo.m_IsAutoLogIn = m_LogInFunc.m_bAutoLogin == true ? 1U : 0U;
                m_LogInInfo.m_IsLocalAccess = m_LogInFunc.IsLocalMode() == true ? 1U : 0U;
                m_LogInInfo.m_bMulticast = m_LogInFunc.IsMulticast();
                m_strClientIP = m_LogInFunc.GetClientIP();
                m_strPlainPassword = m_LogInFunc.m_strPlainPassword;
                m_LogInInfo.m_strPassword = m_strPlainPassword;
                // Unlike the other login paths, this one sets no license status, updates no system
                // info and writes no registry values.
                m_DbMan.InsertLogInInfo(m_LogInInfo);
                ReqObj.m_lstData.Clear();
                ReqObj.m_lstData.Add(m_LogInUserGroup);
                ReqObj.m_lstData.Add(m_LogInUser);
                ReqObj.m_lstData.Add(m_LogInInfo);

                ReqObj.m_nParam = m_LogInFunc.m_SelectedViewer;
                m_nLogInUserUID = m_LogInUser.Uuid;
                m_UserUID = m_nLogInUserUID;
                m_LoginUserGroupUID = m_LogInUserGroup.Uuid;
                m_strGroupLevel = "";
                //IP, 사용자ID, 비번, 이름
                ADD_SMSessions();

                m_MQManager.PostLogin(m_LogInUser.m_nLogInSMKey, m_UserUID, m_LoginUserGroupUID, m_strGroupLevel);
                SetHeartBeatInfo();
            }

            return OnResponseEx(ReqObj);
        }
    }
}
