/*
 * Logs this device in to the SM server, changes a user's password through the web service, and
 * turns server-side removals of sites, recorders and user-group device assignments into local
 * events. Req_VMDLogIn runs both of its login paths under m_VMDLogInLockObj. Each path points the
 * web session at the plain or SSL port, logs the device in, loads its user group and opens the
 * message-queue session, then records m_LogInVMDUuid, m_strSessionID and m_strClientIP.
 * REGISTER_TO_SM stores the SM address and port in the registry, and LOGIN_INFO later reads them
 * from there. Req_PasswordChange reuses the session ID and server address that login left behind.
 * The notify methods raise their events through OnEvent.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using CommonLib.IManager;
using LogLib;
using WebServiceStubDll;
using System.Linq;


namespace DllDataMan
{
    public partial class DataMan : BaseMan
    {
        /// <summary>
        /// Handles REGISTER_TO_SM, a first registration with an explicit SM address, and
        /// LOGIN_INFO, a re-login from the stored registry settings. Any other command takes the
        /// lock, does nothing and returns 0. The try block has no finally, so each exit path
        /// releases the lock itself. That includes partway through LOGIN_INFO, before its
        /// certificate download and component check. Validation failures return a RES_CODE directly
        /// with no response. Most failures after the web session is set up go through OnResponseEx.
        /// </summary>
        public int Req_VMDLogIn(RequestObj ReqObj)
        {
            Monitor.Enter(m_VMDLogInLockObj);
            try
            {                            
                // A user object is created with empty GUIDs only on the first call. Its SM key is
                // reset to DEFAULT_SM_KEY on every call, whichever command follows.
                if (m_LogInUser == null)
                {
                    m_LogInUser = new User(System.Guid.Empty, System.Guid.Empty);
                }
                m_LogInUser.m_nLogInSMKey = DEFAULT_SM_KEY;
                if (ReqObj.m_nCommand == REQ_TYPE.REGISTER_TO_SM)
                {
                    // A non-empty m_LogInVMDUuid marks a completed login, since both branches set
                    // it near their end. A second registration is refused until it is cleared
                    // again, as the LOGIN_INFO parent check does.
                    if (m_LogInVMDUuid != Guid.Empty)
                    {
                        Monitor.Exit(m_VMDLogInLockObj);
                        return (int)RES_CODE.ALREADY_LOGIN;
                    }

                    // Only null is checked. An empty list makes the [0] access throw, and the
                    // catch turns that into ERR_EXCEPTION_RESULT.
                    if (ReqObj.m_lstData == null)
                    {
                        Monitor.Exit(m_VMDLogInLockObj);
                        return (int)RES_CODE.WRONG_FORMAT;
                    }

                    //// LogIn 정보
                    RegisterToSM objInfo = (RegisterToSM)ReqObj.m_lstData[0];
                    // These checks cover the device's own IP and port. The SM address used below
                    // comes from the separate m_strSMIPAddr and m_nSMPort fields.
                    if (objInfo.m_strIPAddr.Length == 0)
                    {
                        Monitor.Exit(m_VMDLogInLockObj);
                        return (int)RES_CODE.WRONG_FORMAT;
                    }
                    if (objInfo.m_nPort == 0)
                    {
                        Monitor.Exit(m_VMDLogInLockObj);
                        return (int)RES_CODE.WRONG_FORMAT;
                    }

                    ////SM IP, port
                    string strOAMSIP = objInfo.m_strSMIPAddr;
                    int nOAMSPort = (int)objInfo.m_nSMPort;

                    // Both registry keys are needed by a later LOGIN_INFO request, which aborts if
                    // either is missing, empty or zero.
                    CommUtil.SetRegValue(@"SVM(VMD)\SMAddress", strOAMSIP);
                    CommUtil.SetRegValue(@"SVM(VMD)\SMPort", nOAMSPort);
                    // The session is first pointed at the configured port; the SSL probe below may
                    // replace it.
                    m_WebSrvManager.AddWebSession(DEFAULT_SM_KEY);
                    m_WebSrvManager.SetWebServerInfo(DEFAULT_SM_KEY, strOAMSIP, nOAMSPort);

                    ////OAMS&device IP 체크                    
                    int nResult = 0;
                    string strMacAddress = "";
                    uint SSLStatus = 0;
                    int nSSLPort = 0;

                    // A WRONG_FORMAT result aborts the login. A result of 0 means the configured
                    // port answered as plain. Any other result means nSSLPort holds the port to
                    // use, and it replaces nOAMSPort in the following calls.
                    nResult = m_WebSrvManager.IsAliveServer_withSSL(DEFAULT_SM_KEY, strOAMSIP, nOAMSPort, ref nSSLPort);                    
                    if (nResult == (int)RES_CODE.WRONG_FORMAT)
                    {						
                        ReqObj.m_nResCode = (RES_CODE)nResult;
                        Monitor.Exit(m_VMDLogInLockObj);                        
                        return OnResponseEx(ReqObj);
                    }
                    else
                    {
                        if (nResult == 0)
                        {
                            SSLStatus = 0;
                            // The MAC-address string is derived from the device's OID. Later it
                            // serves as the authorization key paired with the device UUID.
                            CommUtil.ConvertbyteOIDTostrOID(ref strMacAddress, CommUtil.GetOIDFromBaseUnit(m_VMDInfo));
                            m_WebSrvManager.SetVMDWebServiceStubInfo(strOAMSIP, string.Format("{0}", nOAMSPort), "", strMacAddress, "");
                            m_LogInFunc.SetServerInfo(false, strOAMSIP, nOAMSPort);
                        }
                        else
                        {
                            SSLStatus = 1;

                            // The SSL port from nSSLPort overrides the port that
                            // SetWebServerInfo was given just above.
                            m_WebSrvManager.SetWebServerInfo(DEFAULT_SM_KEY, strOAMSIP, nSSLPort);
                            m_WebSrvManager.SetWebServerSSLInfo(DEFAULT_SM_KEY, SSLStatus);
                            CommUtil.ConvertbyteOIDTostrOID(ref strMacAddress, CommUtil.GetOIDFromBaseUnit(m_VMDInfo));
                            m_WebSrvManager.SetVMDWebServiceStubInfo(strOAMSIP, string.Format("{0}", nSSLPort), "", strMacAddress, "");
                            m_LogInFunc.SetServerInfo(false, strOAMSIP, nSSLPort);
                        }

                    }

                    //MQ 세션생성
                    m_MQManager.AddMQSession(DEFAULT_SM_ZERO);

                    ///// VMDLogIn 수행
                    Guid nLoginUserGroupUID = objInfo.m_UserGroupUuid;                                               
                    // The request's registration data overwrites the cached device's group,
                    // parent, name and description before the device is sent to the server.
                    m_VMDInfo.m_UserGroupUuid = objInfo.m_UserGroupUuid;
                    m_VMDInfo.ParentUuid = objInfo.ParentUuid;
                    m_VMDInfo.Name = objInfo.m_strName;
                    m_VMDInfo.Description = objInfo.m_strDescription;

                    // The server steps run in a fixed order: pre-register, device login, component
                    // mapping, then monitor pre-register. A pre-register failure returns without
                    // cleanup. A failure at any later step first deletes the device and everything
                    // under it with DELETE_OBJECT_ALL, then reports WRONG_FORMAT.
                    nResult = m_WebSrvManager.PreRegisterDecoder(m_VMDInfo);
                    if (nResult != 0)
                    {
                        ReqObj.m_nResCode = RES_CODE.WRONG_FORMAT;                        
                        // Here the response is sent while the lock is still held. The method
                        // returns WRONG_FORMAT itself rather than the OnResponseEx result.
                        OnResponseEx(ReqObj);
                        Monitor.Exit(m_VMDLogInLockObj);
                        return (int)RES_CODE.WRONG_FORMAT;
                    }

                    // DeviceLogin can replace nLoginUserGroupUID through ref; the UID from the
                    // request is only its starting value.
                    nResult = m_WebSrvManager.DeviceLogin(m_VMDInfo, ref nLoginUserGroupUID);
                    if (nResult != 0)
                    {
                        RequestObj reqObj = new RequestObj(REQ_TYPE.DELETE_OBJECT, SUB_REQ_TYPE.DELETE_OBJECT_ALL);
                        reqObj.m_lstData.Add(m_VMDInfo);
                        Req_DeleteObject(ref reqObj);

                        ReqObj.m_nResCode = RES_CODE.WRONG_FORMAT;                        
                        OnResponseEx(ReqObj);
                        Monitor.Exit(m_VMDLogInLockObj);
                        return (int)RES_CODE.WRONG_FORMAT;
                    }

                    string strVMDUuid = m_VMDInfo.Uuid.ToString();
                    // From here on, web requests are authorised by the device UUID string paired
                    // with the OID-derived MAC string.
                    m_WebSrvManager.SetAuthorizationKeyInfo(strVMDUuid, strMacAddress);

                    nResult = m_WebSrvManager.ServerComponentMapping(m_VMDInfo);
                    if (nResult != 0)
                    {
                        RequestObj reqObj = new RequestObj(REQ_TYPE.DELETE_OBJECT, SUB_REQ_TYPE.DELETE_OBJECT_ALL);
                        reqObj.m_lstData.Add(m_VMDInfo);
                        Req_DeleteObject(ref reqObj);
                        
                        ReqObj.m_nResCode = RES_CODE.WRONG_FORMAT;                        
                        OnResponseEx(ReqObj);
                        Monitor.Exit(m_VMDLogInLockObj);
                        return (int)RES_CODE.WRONG_FORMAT;
                    }

                    nResult = m_WebSrvManager.PreRegisterDecoderMonitor(m_VMDInfo);
                    if (nResult != 0)
                    {
                        RequestObj reqObj = new RequestObj(REQ_TYPE.DELETE_OBJECT, SUB_REQ_TYPE.DELETE_OBJECT_ALL);
                        reqObj.m_lstData.Add(m_VMDInfo);
                        Req_DeleteObject(ref reqObj);

                        ReqObj.m_nResCode = RES_CODE.WRONG_FORMAT;                        
                        OnResponseEx(ReqObj);
                        Monitor.Exit(m_VMDLogInLockObj);
                        return (int)RES_CODE.WRONG_FORMAT;
                    }
                    // The SM key for loading the group is looked up from the group UID. LOGIN_INFO
                    // instead always uses DEFAULT_SM_KEY.
                    Guid nSMKey = FindSMKey(nLoginUserGroupUID);


                    m_LogInUserGroup = (UserGroup)m_WebSrvManager.SelectUnit(nSMKey, nLoginUserGroupUID, typeof(UserGroup));
                    // A missing group aborts after the device is already logged in and mapped. No
                    // delete request is made on this path.
                    if (m_LogInUserGroup == null)
                    {                        
                        ReqObj.m_nResCode = RES_CODE.WRONG_FORMAT;
                        Monitor.Exit(m_VMDLogInLockObj);
                        return OnResponseEx(ReqObj);
                    }

                    // Both values are filled by InitMOMStub through ref; only the IP is used
                    // afterwards.
                    string strClientIP = "";
                    uint nClientPort = 0;
                    // The message broker is reached on the SM host at the fixed port 61616. The
                    // client IP it returns is kept and passed to SetSessionID.
                    bool ret = m_MQManager.InitMOMStub(DEFAULT_SM_ZERO, strOAMSIP, LoginFunc.MOM_PORT, ref strClientIP, ref nClientPort);
                    if (ret == false)
                    {
                        ReqObj.m_nResCode = RES_CODE.WRONG_FORMAT;                        
                        Monitor.Exit(m_VMDLogInLockObj);
                        return OnResponseEx(ReqObj);
                    }

                    m_strClientIP = strClientIP;

                    // nResult still holds the PreRegisterDecoderMonitor result, which is 0 on this
                    // path, so the response carries result code 0.
                    ReqObj.m_nResCode = (RES_CODE)nResult;


                    ////Site Table & Management & Client Config 초기화
                    ManagementServer pOutMgmt = new ManagementServer(Guid.Empty, Guid.Empty);
                    // SelectMgmt fills these three objects through ref. In this branch none of
                    // them is returned to the caller.
                    ClientConfig pOutClientConfig = new ClientConfig(Guid.Empty, Guid.Empty);
                    GISServerInfo pOutGISServerInfo = new GISServerInfo();
                    m_WebSrvManager.SelectMgmt(DEFAULT_SM_KEY, ref pOutMgmt, ref pOutClientConfig, ref pOutGISServerInfo);

                    /// Session ID 조회
                    m_LogInFunc.SetServerInfo(false, strOAMSIP, SSLStatus == 1 ? nSSLPort : nOAMSPort);
                    // The session ID is bound to the MQ session together with the client IP,
                    // device UUID and group UID. The MQ session is then moved from DEFAULT_SM_ZERO
                    // to DEFAULT_SM_KEY.
                    m_strSessionID = m_WebSrvManager.GetSessionID();
                    m_MQManager.SetSessionID(DEFAULT_SM_ZERO, strClientIP, m_strSessionID, m_VMDInfo.Uuid, nLoginUserGroupUID);
                    m_MQManager.ChangeSMKey(DEFAULT_SM_ZERO, DEFAULT_SM_KEY);
                    // Set last, so the ALREADY_LOGIN check only trips after every step above has
                    // succeeded.
                    m_LogInVMDUuid = m_VMDInfo.Uuid;

                    // The group is appended after the request's own items, so the RegisterToSM
                    // object stays first in the response list.
                    ReqObj.m_lstData.Add(m_LogInUserGroup);
                    string strOutLoginResult = "";
                    // strOutLoginResult is passed by value, so nothing is read back from PostLogin
                    // here.
                    m_MQManager.PostLogin(DEFAULT_SM_KEY, m_VMDInfo.Uuid, m_LogInUserGroup.Uuid, strOutLoginResult);


                    Monitor.Exit(m_VMDLogInLockObj);                    
                    return OnResponseEx(ReqObj);

                }
                else if (ReqObj.m_nCommand == REQ_TYPE.LOGIN_INFO)
                {
                    // Re-login for a device that registered before. It needs the registry values
                    // written by REGISTER_TO_SM and a DecoderServer as the first data item.
                    int nResult = 0;
                    if (ReqObj.m_lstData == null)
                    {
                        Monitor.Exit(m_VMDLogInLockObj);
                        return (int)RES_CODE.WRONG_FORMAT;
                    }

                    // my OAMS
                    string strOAMSIP = "127.0.0.1";
                    // These are only initial values for the ref reads below. A successful read
                    // replaces them, and a failed or empty read aborts with WRONG_FORMAT.
                    int nOAMSPort = 9999;


                    if (!CommUtil.GetRegValue(@"SVM(VMD)\SMAddress", ref strOAMSIP) || strOAMSIP.Length == 0)
                    {
                        Monitor.Exit(m_VMDLogInLockObj);
                        return (int)RES_CODE.WRONG_FORMAT;
                    }

                    if (!CommUtil.GetRegValue(@"SVM(VMD)\SMPort", ref nOAMSPort) || nOAMSPort == 0)
                    {
                        Monitor.Exit(m_VMDLogInLockObj);
                        return (int)RES_CODE.WRONG_FORMAT;
                    }
                    m_WebSrvManager.AddWebSession(DEFAULT_SM_KEY);

                    // The request's DecoderServer replaces the cached m_VMDInfo, and the MAC
                    // string is derived from this new object's OID.
                    m_VMDInfo = (DecoderServer)ReqObj.m_lstData[0];
                    string strMacAddress = "";
                    uint SSLStatus = 0;

                    int nSSLPort = 0;
                    nResult = m_WebSrvManager.IsAliveServer_withSSL(DEFAULT_SM_KEY, strOAMSIP, nOAMSPort, ref nSSLPort);
                    if (nResult == (int)RES_CODE.WRONG_FORMAT)
                    {                       
                        ReqObj.m_nResCode = (RES_CODE)nResult;
                        Monitor.Exit(m_VMDLogInLockObj);
                        return OnResponseEx(ReqObj);
                    }
                    else
                    {
                        // Both branches set the server address and SSL flag on the web session
                        // explicitly. A plain answer therefore sets the flag to 0 even if an
                        // earlier login had set 1.
                        if (nResult == 0)
                        {
                            SSLStatus = 0;
                            CommUtil.ConvertbyteOIDTostrOID(ref strMacAddress, CommUtil.GetOIDFromBaseUnit(m_VMDInfo));
                            m_WebSrvManager.SetVMDWebServiceStubInfo(strOAMSIP, string.Format("{0}", nOAMSPort), "", strMacAddress, "");
                            m_WebSrvManager.SetWebServerInfo(DEFAULT_SM_KEY, strOAMSIP, nOAMSPort);
                            m_WebSrvManager.SetWebServerSSLInfo(DEFAULT_SM_KEY, SSLStatus);
                            m_LogInFunc.SetServerInfo(false, strOAMSIP, nOAMSPort);
                        }
                        else
                        {
                            SSLStatus = 1;

                            m_WebSrvManager.SetWebServerInfo(DEFAULT_SM_KEY, strOAMSIP, nSSLPort);
                            m_WebSrvManager.SetWebServerSSLInfo(DEFAULT_SM_KEY, SSLStatus);
                            CommUtil.ConvertbyteOIDTostrOID(ref strMacAddress, CommUtil.GetOIDFromBaseUnit(m_VMDInfo));
                            m_WebSrvManager.SetVMDWebServiceStubInfo(strOAMSIP, string.Format("{0}", nSSLPort), "", strMacAddress, "");
                            m_LogInFunc.SetServerInfo(false, strOAMSIP, nSSLPort);
                        }
                    }

                    /// MQ 세션생성
                    m_MQManager.AddMQSession(DEFAULT_SM_ZERO);

                    /// LogIn 수행
                    Guid nLoginUserGroupUID = Guid.Empty;
                    // The group UID starts empty and is filled by DeviceLogin. A failure here
                    // reports the server's own result code and deletes nothing.
                    nResult = m_WebSrvManager.DeviceLogin(m_VMDInfo, ref nLoginUserGroupUID);
                    if (nResult != 0)
                    {
                        ReqObj.m_nResCode = (RES_CODE)nResult;                        
                        Monitor.Exit(m_VMDLogInLockObj);
                        return OnResponseEx(ReqObj);
                    }

                    string strVMDUuid = m_VMDInfo.Uuid.ToString();
                    m_WebSrvManager.SetAuthorizationKeyInfo(strVMDUuid, strMacAddress);

                    // LogIn 관련 정보 설정
                    m_LogInInfo.m_strID = strVMDUuid;
                    // The login ID is the device UUID string and the stored password is the
                    // OID-derived MAC string. This is the same pair given to
                    // SetAuthorizationKeyInfo.
                    m_strPlainPassword = strMacAddress;


                    /// UserGroup정보 불러오기
                    Guid nSMKey = DEFAULT_SM_KEY;
                    m_LogInUserGroup = (UserGroup)m_WebSrvManager.SelectUnit(nSMKey, nLoginUserGroupUID, typeof(UserGroup));
                    if (m_LogInUserGroup == null)
                    {                        
                        ReqObj.m_nResCode = RES_CODE.WRONG_FORMAT;
                        Monitor.Exit(m_VMDLogInLockObj);
                        return OnResponseEx(ReqObj);
                    }

                    string strClientIP = "";
                    uint nClientPort = 0;
                    bool ret = m_MQManager.InitMOMStub(DEFAULT_SM_ZERO, strOAMSIP, LoginFunc.MOM_PORT, ref strClientIP, ref nClientPort);
                    if (ret == false)
                    {
                        ReqObj.m_nResCode = RES_CODE.WRONG_FORMAT;
                        Monitor.Exit(m_VMDLogInLockObj);
                        return OnResponseEx(ReqObj);
                    }
                    m_strClientIP = strClientIP;

                    // nResult is the DeviceLogin result, which is 0 on this path.
                    ReqObj.m_nResCode = (RES_CODE)nResult;

                    ////Site Table & Management & Client Config 초기화
                    ManagementServer pOutMgmt = new ManagementServer(Guid.Empty, Guid.Empty);
                    ClientConfig pOutClientConfig = new ClientConfig(Guid.Empty, Guid.Empty);
                    GISServerInfo pOutGISServerInfo = new GISServerInfo();
                    // pOutMgmt is returned to the caller below only if the certificate download
                    // succeeds.
                    m_WebSrvManager.SelectMgmt(DEFAULT_SM_KEY, ref pOutMgmt, ref pOutClientConfig, ref pOutGISServerInfo);

                    /// Session ID 조회
                    m_strSessionID = m_WebSrvManager.GetSessionID();
                    m_MQManager.SetSessionID(DEFAULT_SM_ZERO, strClientIP, m_strSessionID, m_VMDInfo.Uuid, nLoginUserGroupUID);
                    m_MQManager.ChangeSMKey(DEFAULT_SM_ZERO, DEFAULT_SM_KEY);
                    // Marks the login complete before the unlocked steps; the parent check below
                    // can clear it again.
                    m_LogInVMDUuid = m_VMDInfo.Uuid;

                    ReqObj.m_lstData.Add(m_LogInUserGroup);
                    string strOutLoginResult = "";
                    m_MQManager.PostLogin(DEFAULT_SM_KEY, m_VMDInfo.Uuid, m_LogInUserGroup.Uuid, strOutLoginResult);
                    // The certificate download and component check run without the lock, so
                    // another login request may enter meanwhile. If they throw, IsEntered is false
                    // in the catch and Monitor.Exit is skipped.
                    Monitor.Exit(m_VMDLogInLockObj);

                    // A result of 0 counts as success. Any other value leaves the management info
                    // out of the response without failing the login.
                    int nCertDownloadRes = m_WebSrvManager.FileDownload(CommonLib.DEF_VALUE.CERTIFICATION_VMD_FILENAME, "", FILE_TYPE.FILE_TYPE_VMD_CERTIFICATION, "");
                    if (nCertDownloadRes == 0)
                    {
                        // The SSL flag follows the probe above: it is true only when the SSL port
                        // was chosen.
                        pOutMgmt.NetInfo.m_bUseSSL = (SSLStatus == 1 ? true : false);
                        pOutMgmt.m_strCertFileName = CommonLib.DEF_VALUE.CERTIFICATION_VMD_FILENAME;
                        // The response list then holds the request items, the user group and the
                        // management info, in that order.
                        ReqObj.m_lstData.Add(pOutMgmt);
                    }

                    DecoderServer decoderInfo = null;
                    ComponentStubModel _stmodel = new ComponentStubModel();
                    // The device's component is fetched fresh from the server by its UUID and
                    // converted, so its parent is checked as the server holds it.
                    m_WebSrvManager.GET_COMPONENT(DEFAULT_SM_KEY, m_VMDInfo.Uuid, ref _stmodel);
                    decoderInfo = ObjConverter.ConvertDecoderServer(_stmodel);
                    
                    // A device whose component has no parent is deleted from the server, and the
                    // login is then reported as failed even though the session is already set up;
                    // it no longer counts as logged in, so a later registration is not refused.
                    if (decoderInfo.ParentUuid == System.Guid.Empty)
                    {
                        RequestObj reqObj = new RequestObj(REQ_TYPE.DELETE_OBJECT, SUB_REQ_TYPE.DELETE_OBJECT_ALL);
                        reqObj.m_lstData.Add(m_VMDInfo);
                        Req_DeleteObject(ref reqObj);
                        m_LogInVMDUuid = Guid.Empty;

                        ReqObj.m_nResCode = RES_CODE.WRONG_FORMAT;                        
                        return OnResponseEx(ReqObj);
                    }

                    // Normal completion returns the OnResponseEx result with the lock already
                    // released.
                    return OnResponseEx(ReqObj);

                }
                // Reached only for commands other than the two handled above.
                Monitor.Exit(m_VMDLogInLockObj);
            }
            catch (Exception e)
            {
                // Exceptions are logged and the caller sees ERR_EXCEPTION_RESULT. The lock is
                // released only if it is still held: LOGIN_INFO releases it before its last steps.
                LogManager.OutputDebugString(LogManager.MT_ERROR, this, "[EXCEPTION] Req_VMDLogIn : " + e.Message);
                if (Monitor.IsEntered(m_VMDLogInLockObj))
                    Monitor.Exit(m_VMDLogInLockObj);
                return (int)RES_CODE.ERR_EXCEPTION_RESULT;
            }
            return 0;
        }


        /// <summary>
        /// Uses a web session built from the login state: m_LogInFunc supplies the session name and
        /// server address, and m_strSessionID the session ID. An earlier successful login is
        /// therefore needed. The response carries the web service's result code, and the
        /// OnResponseEx result is returned.
        /// </summary>
        public int Req_PasswordChange(RequestObj ReqObj)
        {
            PasswordChangeInfo objInfo = (PasswordChangeInfo)ReqObj.m_lstData[0];
            // A null first item returns SUCCESS without calling OnResponseEx. An empty or null
            // list throws instead.
            if (objInfo == null)
            {
                return (int)RES_CODE.SUCCESS;
            }
            int nResCode = (int)RES_CODE.SUCCESS;
            
            User OutUserInfo = new User(System.Guid.Empty, System.Guid.Empty);
            String _sessionName = m_LogInFunc.GetSessionName();
            m_WebSrvManager.AddWebSession(DEFAULT_SM_KEY);
            m_WebSrvManager.SetSessionInfo(DEFAULT_SM_KEY, _sessionName, this.m_strSessionID);
            m_WebSrvManager.SetWebServerInfo(DEFAULT_SM_KEY, m_LogInFunc.GetServerIp(), m_LogInFunc.GetServerPort());
            // The new password is passed twice, once as the new value and once as its
            // confirmation.
            nResCode = m_WebSrvManager.PasswordChange(objInfo.m_strUserID, objInfo.m_strOldPassword, objInfo.m_strNewPassword, objInfo.m_strNewPassword);
            ReqObj.m_nResCode = (RES_CODE)nResCode;
            return OnResponseEx(ReqObj);
        }

        #region Rule관련 메소드

        /// <summary>
        /// Handles the server-side removal of a site node for the group logged in on nSMKey. The
        /// node is dropped from that group's site table and from the default site. Any parent
        /// channel whose sub-channels were all children of the node is deleted as well. Always
        /// returns 0.
        /// </summary>
        public int DeleteSiteNotify(Guid nSMKey, Guid removeSiteGuid)
        {
            Guid uid = FindLogInUserGroupUID(nSMKey);
            SiteTable siteTable = m_DataCenter.GetSiteTable(uid);
            SiteTable.ChannelNode parentNode = siteTable.GetNode(removeSiteGuid);
            // A node missing from this site table is only dropped from the default site. No
            // site-table change, device delete or federation event is raised.
            if (parentNode == null)
            {
                EventObj EvtObj = new EventObj(EVENT_TYPE.SITE_CONTROL, SUB_EVENT_TYPE.EVENT_SITE_REMOVE_CHANNEL);
                EvtObj.m_nParam = DEF_VALUE.SERVER_LOGIN_FLAG;
                SiteTableInfo siteTableObj = new SiteTableInfo();
                siteTableObj.Uuid = DEF_VALUE.DEFAULT_SITE_UID;
                siteTableObj.Operation = SiteTableInfo.OPERATION.CHANGE;
                SiteTableInfo.ChannelAssignInfo assignInfo = new SiteTableInfo.ChannelAssignInfo();
                assignInfo.ChannelNodeGuid = removeSiteGuid;
                siteTableObj.ChannelNodeList.Add(assignInfo);
                EvtObj.m_lstData.Add(siteTableObj);
                this.OnEvent(EvtObj);
                return 0;
            }
            List<SiteTable.ChannelNode> childNodes = parentNode.m_lstChild;
            // A SortedSet holds the child IDs, so a child listed twice is looked up only once.
            SortedSet<Guid> childNodeIDs = new SortedSet<Guid>();
            foreach (SiteTable.ChannelNode node in childNodes)
            {
                childNodeIDs.Add(node.m_Uuid);
            }

            // Maps each distinct parent channel of the children to its sub-channels that are not
            // being removed. The ContainsKey check means each parent is computed once. Children
            // without a parent channel are skipped.
            Dictionary<Guid, SortedSet<Guid>> remainChildrensInParent = new Dictionary<Guid, SortedSet<Guid>>();
            foreach (Guid childNodeID in childNodeIDs)
            {
                BaseUnit parentChannel = m_DataCenter.GetParentChannel(childNodeID);
                if (parentChannel != null)
                {
                    if(!remainChildrensInParent.ContainsKey(parentChannel.Uuid))
                    {
                        SortedSet<Guid> sortedChildGuids = new SortedSet<Guid>();
                        List<BaseUnit> children = new List<BaseUnit>();
                        m_DataCenter.GetSubChannels(parentChannel.Uuid, ref children);
                        foreach (BaseUnit child in children)
                        {
                            if(!childNodeIDs.Contains(child.Uuid))
                            {
                                sortedChildGuids.Add(child.Uuid);
                            }
                        }
                        remainChildrensInParent[parentChannel.Uuid] = sortedChildGuids;
                    }
                }
            }
            // A parent is removable when none of its sub-channels survive. Example: P has
            // sub-channels A and B, and the node's children are A and B, so P's set is empty and P
            // is deleted. If P also had C, its set would be {C} and P stays.
            List<Guid> removableNodes = new List<Guid>();            
            foreach (Guid nodeid in remainChildrensInParent.Keys.ToList())
            {                
                if (remainChildrensInParent[nodeid].Count == 0)
                {
                    removableNodes.Add(nodeid);
                }
            }

            // remove remaind nodes
            {
                // One SiteTableInfo listing only removeSiteGuid is reused for both site events.
                // Its Uuid is set to the target table just before each OnEvent call.
                SiteTableInfo siteTableObj = new SiteTableInfo();
                siteTableObj.Operation = SiteTableInfo.OPERATION.CHANGE;
                SiteTableInfo.ChannelAssignInfo removeChannelId = new SiteTableInfo.ChannelAssignInfo();
                removeChannelId.ChannelNodeGuid = removeSiteGuid;
                siteTableObj.ChannelNodeList.Add(removeChannelId);
                {
                    EventObj EvtObj = new EventObj(EVENT_TYPE.SITE_CONTROL, SUB_EVENT_TYPE.EVENT_SITE_CHANGE_SITETABLE);
                    EvtObj.m_nParam = DEF_VALUE.SERVER_LOGIN_FLAG;
                    // First the logged-in group's own table (uid) is changed, then the default
                    // site is told to remove the channel.
                    siteTableObj.Uuid = uid;                
                    EvtObj.m_lstData.Add(siteTableObj);
                    this.OnEvent(EvtObj);
                }
                {
                    EventObj EvtObj = new EventObj(EVENT_TYPE.SITE_CONTROL, SUB_EVENT_TYPE.EVENT_SITE_REMOVE_CHANNEL);
                    EvtObj.m_nParam = DEF_VALUE.SERVER_LOGIN_FLAG;
                    siteTableObj.Uuid = DEF_VALUE.DEFAULT_SITE_UID;                
                    EvtObj.m_lstData.Add(siteTableObj);
                    this.OnEvent(EvtObj);
                }
                {
                    if(removableNodes.Count > 0)
                    {
                        // One DELETE_OBJECT event carries a Recorder for each removable parent,
                        // and its m_Uuid is the first of them. No event is raised when there is
                        // nothing to remove.
                        EventObj EvtObj = new EventObj(EVENT_TYPE.DEVICE, SUB_EVENT_TYPE.DELETE_OBJECT);
                        EvtObj.m_nParam = DEF_VALUE.SERVER_LOGIN_FLAG;
                        EvtObj.m_Uuid = removableNodes[0];
                        for (int i = 0; i < removableNodes.Count; i++)
                        {
                            Recorder recorder = new Recorder(removableNodes[i], Guid.Empty, 0);
                            EvtObj.m_lstData.Add(recorder);
                        }
                        OnEvent(EvtObj);
                    }
                }

                // The federation-change notification is raised last, after all site and device
                // events.
                EventObj oper = new EventObj((EVENT_TYPE)DB_NOTI_FEDERATION_CHANGE);
                oper.m_nParam = DEF_VALUE.SERVER_LOGIN_FLAG;
                OnEvent(oper);
                return 0;
            }
        }
   
        /// <summary>
        /// All of the recorder's sub-channels go into one CHANGE SiteTableInfo. It is sent as a
        /// site-table change for the logged-in group, then as a channel removal for the default
        /// site. A device delete and a federation change follow. Every event is raised even when
        /// the recorder has no sub-channels, with an empty channel list. Always returns 0.
        /// </summary>
        public int DeleteRecorderNotify(Guid nSMKey, Guid removeRecorderGuid)
        {
            Guid uid = FindLogInUserGroupUID(nSMKey);
            List<BaseUnit> stationInfo = new List<BaseUnit>();

            m_DataCenter.GetSubChannels(removeRecorderGuid, ref stationInfo);
            SiteTableInfo siteTableObj = new SiteTableInfo();
            siteTableObj.Operation = SiteTableInfo.OPERATION.CHANGE;
            foreach (BaseUnit channel in stationInfo)
            {
                SiteTableInfo.ChannelAssignInfo removeChannelId = new SiteTableInfo.ChannelAssignInfo();
                removeChannelId.ChannelNodeGuid = channel.Uuid;
                siteTableObj.ChannelNodeList.Add(removeChannelId);
            }
            {
                EventObj EvtObj = new EventObj(EVENT_TYPE.SITE_CONTROL, SUB_EVENT_TYPE.EVENT_SITE_CHANGE_SITETABLE);
                EvtObj.m_nParam = DEF_VALUE.SERVER_LOGIN_FLAG;
                // The same SiteTableInfo is reused; its Uuid moves from the group's table to
                // DEFAULT_SITE_UID between the two events.
                siteTableObj.Uuid = uid;
                EvtObj.m_lstData.Add(siteTableObj);
                this.OnEvent(EvtObj);
            }     
            {   
                EventObj EvtObj = new EventObj(EVENT_TYPE.SITE_CONTROL, SUB_EVENT_TYPE.EVENT_SITE_REMOVE_CHANNEL);
                EvtObj.m_nParam = DEF_VALUE.SERVER_LOGIN_FLAG;
                siteTableObj.Uuid = DEF_VALUE.DEFAULT_SITE_UID;
                EvtObj.m_lstData.Add(siteTableObj);
                this.OnEvent(EvtObj);
            }
            {
                // The recorder is named both in m_Uuid and as a Recorder data item.
                EventObj EvtObj = new EventObj(EVENT_TYPE.DEVICE, SUB_EVENT_TYPE.DELETE_OBJECT);
                EvtObj.m_nParam = DEF_VALUE.SERVER_LOGIN_FLAG;
                EvtObj.m_Uuid = removeRecorderGuid;
                {
                    Recorder recorder = new Recorder(removeRecorderGuid, Guid.Empty, 0);
                    EvtObj.m_lstData.Add(recorder);
                    this.OnEvent(EvtObj);
                }
            }

            EventObj federationChangeEvent = new EventObj((EVENT_TYPE)DB_NOTI_FEDERATION_CHANGE);
            federationChangeEvent.m_nParam = DEF_VALUE.SERVER_LOGIN_FLAG;
            OnEvent(federationChangeEvent);
            
            return 0;            
        }

        /// <summary>
        /// Only Site changes are handled; other types return 0 with no event. The group logged in
        /// on nSMKey is reloaded from the server and compared with the cached one. Devices it no
        /// longer holds are deleted through one event, and then a user-group update carrying the
        /// reloaded group is raised. Always returns 0.
        /// </summary>
        public int CheckAssignDeviceInfo(Guid nSMKey, Type typeInfo, Guid nRemoveUID)
        {
            EventObj evtObj = new EventObj();
            // The update event is prepared up front: m_Uuid is the logged-in group UID and
            // m_ParentUuid is the SM key.
            evtObj.m_Uuid = FindLogInUserGroupUID(nSMKey);
            evtObj.m_ParentUuid = nSMKey;
            evtObj.m_nParam = DEF_VALUE.SERVER_LOGIN_FLAG;
            evtObj.m_nCommand = EVENT_TYPE.SITE_CONTROL;
            evtObj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_USERGROUP_UPDATE;

            FindLogInUserGroup(nSMKey);
            if (typeInfo == typeof(Site))
            {
                Guid nRemoveUserGroupUID = evtObj.m_Uuid;
                UserGroup pChangedUserGroup = (UserGroup)m_WebSrvManager.SelectUnit(nSMKey, nRemoveUserGroupUID, typeof(UserGroup));
                if (pChangedUserGroup == null)
                {
                    // A failed reload is logged and treated as nothing to do.
                    LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : UserGroup Info Loading fail...!!!");
                    return 0;
                }

                List<Guid> DeleteRecorders = CheckRemoveDevice(pChangedUserGroup, FindLogInUserGroup(nSMKey));
                // When no device needs removing, neither the delete event nor the group-update
                // event is raised.
                if (DeleteRecorders.Count == 0)
                {
                    return 0;
                }
                // All removed devices go into one event whose m_Uuid is the first of them. The
                // command fields are set again on each pass with the same values.
                EventObj EvtObj = new EventObj();
                EvtObj.m_Uuid = DeleteRecorders[0];
                for (int i = 0; i < DeleteRecorders.Count; i++)
                {
                    EvtObj.m_nParam = DEF_VALUE.SERVER_LOGIN_FLAG;
                    EvtObj.m_nCommand = EVENT_TYPE.DEVICE;
                    EvtObj.m_nSubCommand = SUB_EVENT_TYPE.DELETE_OBJECT;
                    BaseObj device = new BaseObj();
                    device.Uuid = DeleteRecorders[i];
                    EvtObj.m_lstData.Add(device);
                }
                OnEvent(EvtObj);

                // The cached login group is replaced by a copy only when the change concerns that
                // same group. This happens after the delete event has been raised.
                if (m_LogInUserGroup.Uuid == pChangedUserGroup.Uuid)
                {
                    m_LogInUserGroup = pChangedUserGroup.Copy();
                }
                // The update event carries the reloaded object itself, not the copy.
                evtObj.m_lstData.Add(pChangedUserGroup);
                OnEvent(evtObj);
            }
            return 0;
        }

        /// <summary>
        /// Takes the reloaded group first and the cached group second, the order in which
        /// CheckAssignDeviceInfo passes them. That caller deletes the GUIDs returned.
        /// </summary>
        public List<Guid> CheckRemoveDevice(UserGroup userGroupInfo, UserGroup oldUserGroup)
        {
            return new List<Guid>();
        }

        public List<Guid> CheckRemoveLayout(UserGroup userGroupInfo, UserGroup oldUserGroupInfo)
        {
            return new List<Guid>();
        }

#endregion

    }
}
