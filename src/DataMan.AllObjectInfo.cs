/*
 * Opens the default web-service session for the logged-in user, and gathers one server's
 * configuration objects into a single flat list. ADD_SMSessions must run first. It registers the
 * session under DEFAULT_SM_KEY, which GET_ALLOBJECT_INFO later uses for its management-server
 * query, and on a multi-server player it starts a one-shot login timer. GET_ALLOBJECT_INFO then
 * goes through a fixed series of sections and appends each result to the list, with many sections
 * gated by CommUtil.GetModelType() or by a license capability. It reads login state kept on the
 * class, such as m_LogInUser and m_LogInUserGroup, and can replace m_VMDInfo. An exception ends
 * the sequence early, and the objects gathered so far are still returned.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using System.Net.NetworkInformation;

using CommonLib;
using CommonLib.Channels;
using CommonLib.IManager;
using CommonLib.Control;

using LogLib;


using WebServiceStubDll;
using System.Collections.Concurrent;

namespace DllDataMan
{
    public partial class DataMan : CommonLib.IManager.BaseMan
    {
        /// <summary>
        /// Compared with the integer value of CommUtil.GetModelType() in the device section, so a
        /// model whose type equals 4096 takes the same device-loading path as the player and
        /// advanced models, including the second device pass.
        /// </summary>
        private const int MODEL_TYPE_EXTENDED = 4096;

        /// <summary>
        /// ADD_SMSessions
        /// </summary>
        /// <returns>0 : ok</returns>
        //Data Base를 구성할 Configuration Monitor는 한대 밖에 없기 때문에 Default로 Management에 Connection 하여 Return 한다.
        public int ADD_SMSessions()
        {
            #region Log-In User 정보
            User temp = m_LogInFunc.m_LogInUser.Copy();
            #endregion

            #region Login Session 관련 추가 - Conn Proxy Session Map에 추가하고 - Session Function에 Register 날림
            // The session ID is kept in m_strSessionID as well as passed to the web session below,
            // so the player model can also write it to the registry.
            m_strSessionID = m_LogInFunc.GetSessionID();
            String strLogInSessionName = m_LogInFunc.GetSessionName();

            // The session has to exist under DEFAULT_SM_KEY before the setters below address it.
            // GET_ALLOBJECT_INFO later queries the management server through this same key, so
            // this method must run before that one.
            m_WebSrvManager.AddWebSession(DataMan.DEFAULT_SM_KEY);
            // Replies from the web-service manager for this session are routed to
            // CallBackFromWebServMan.
            Dele_WebServCallBack fnWebSrvCallback = new Dele_WebServCallBack(CallBackFromWebServMan);
            // Binds the MQ manager, the session name and ID just read, the user's name, the stored
            // password and the uuids of the login group and user to the default session.
            m_WebSrvManager.SetWebSessionInfo(DataMan.DEFAULT_SM_KEY, fnWebSrvCallback, m_MQManager, strLogInSessionName, m_strSessionID, temp.Name, m_LogInInfo.m_strPassword, m_LogInUserGroup.Uuid, temp.Uuid);
            // The port is cast to int because the setter takes an int.
            m_WebSrvManager.SetWebServerInfo(DataMan.DEFAULT_SM_KEY, m_LogInInfo.m_strAddress, (int)m_LogInInfo.m_nPort);
            m_WebSrvManager.SetWebServerSSLInfo(DataMan.DEFAULT_SM_KEY, m_LogInFunc.m_nSSLOption);


            // Only the player model stores the session ID in the registry, under the CONSOLE
            // section. The value name includes the login server key, so each login server key gets
            // its own value.
            if (CommUtil.GetModelType() == MODEL_TYPE.VISION_PLAYER)
                CommUtil.SetRegValueEx("CONSOLE", "SessionID:" + m_LogInUser.m_nLogInSMKey, m_strSessionID);
              
            #endregion

            #region Favorite List 조회   

            List<BaseObj> lstFavoriteObj = new List<BaseObj>();

            #endregion

            // The timer is set up only for a player that has the multi-server capability and at
            // least one entry in m_lstServerInfo. In every other case no timer is created or
            // replaced.
            if (CommUtil.GetModelType() == MODEL_TYPE.VISION_PLAYER &&
                LicenseHandler.CheckActivation(LICENSE_CAP.MULTI_SERVER) &&
                m_LogInUser.m_lstServerInfo != null &&
                m_LogInUser.m_lstServerInfo.Count > 0)
            {
                // A timer left from an earlier call is torn down first, so this method keeps at
                // most one login timer alive.
                if (m_LogInTimer != null)
                {
                    // Waits up to one second for the event shared with the timer. The wait result
                    // is not checked, so disposal goes ahead after the timeout as well.
                    m_hLogInTimerEvent.WaitOne(1000, false);
                    // Dispose(WaitHandle) signals the given handle once the timer is disposed and
                    // any running callback has finished.
                    m_LogInTimer.Dispose(m_hLogInTimerEvent);
                    m_LogInTimer = null;
                }

                // Each new timer gets a fresh AutoResetEvent as its callback state, so
                // LogInTimerFunc receives the same handle that the next call to this method will
                // wait on.
                m_hLogInTimerEvent = new AutoResetEvent(false);
                System.Threading.TimerCallback fnLogInTimer = new System.Threading.TimerCallback(LogInTimerFunc);
                // A due time of 10000 ms with period 0 fires LogInTimerFunc exactly once, ten
                // seconds after this call.
                m_LogInTimer = new System.Threading.Timer(fnLogInTimer, m_hLogInTimerEvent, 10000, 0);
            }

            // Always returns 0; no step above reports failure through the return value.
            return 0;
        }

        /// <summary>
        /// GET_ALLOBJECT_INFO
        /// </summary>
        public List<BaseObj> GET_ALLOBJECT_INFO(Guid nSMKey, string strServerIp, int nServerPort)
        {
            // Created outside the try block so that whatever was added before an exception is
            // still returned by the catch path.
            List<BaseObj> lstAllObj = new List<BaseObj>();

            try
            {

                #region ipServer 그리기

                // The server address is set on nSMKey, while the management query below goes
                // through DEFAULT_SM_KEY.
                m_WebSrvManager.SetWebServerInfo(nSMKey,strServerIp, nServerPort);
                // Placeholders with empty uuids. SelectMgmt fills them by reference and may leave
                // mgmt null, which the check below handles.
                ManagementServer mgmt = new ManagementServer(Guid.Empty, Guid.Empty);
                ClientConfig clientConfig = new ClientConfig(Guid.Empty, Guid.Empty);
                GISServerInfo gisServer = new GISServerInfo();
                m_WebSrvManager.SelectMgmt(DataMan.DEFAULT_SM_KEY, ref mgmt, ref clientConfig, ref gisServer);

                // DDNS settings are read through the nSMKey session. Only the ID and the use flag
                // are copied onto the management server's network info.
                string strDdnsID = "";
                bool bServerIP = false, bUseDdns = false;
                m_WebSrvManager.SelectDDNS(nSMKey, ref strDdnsID, ref bServerIP, ref bUseDdns);

                if (mgmt != null)
                {
                    mgmt.NetInfo.m_strDdnsID = strDdnsID;
                    mgmt.NetInfo.m_bUseDdns = bUseDdns;

                    Guid guidMgmt = mgmt.Uuid;

                    // For the advanced model, whether the management server uses SSL is decided by
                    // probing the server rather than by the stored value.
                    if (CommUtil.GetModelType() == MODEL_TYPE.VISION_ADVANCED)
                    {
                        int nRetCodeSMget = 0, nSSLPort = 0, nSMPort = 0;
                        if (CommUtil.GetModelType() == MODEL_TYPE.VISION_ADVANCED)
                        {
                            // Reads the SMPort value under SVM(VMD) from the registry. If the read
                            // leaves nSMPort unchanged, the probe uses port 0.
                            CommUtil.GetRegValue("SVM(VMD)" + "\\" + "SMPort", ref nSMPort);
                        }

                        // Probes the login server's IP from m_LogInFunc, not strServerIp, through
                        // the default session. The probe also writes a port into nSSLPort.
                        nRetCodeSMget = m_WebSrvManager.IsAliveServer_withSSL(DataMan.DEFAULT_SM_KEY, m_LogInFunc.GetServerIp(), nSMPort, ref nSSLPort);
                        // Only a RESULT_NORMAL reply turns SSL on and sets the VMD certificate
                        // file name. Any other code keeps the values SelectMgmt returned.
                        if (nRetCodeSMget == (int)RESPONSE_CODE.RESULT_NORMAL)
                        {
                            mgmt.NetInfo.m_bUseSSL = true;
                            mgmt.m_strCertFileName = DEF_VALUE.CERTIFICATION_VMD_FILENAME;                            
                        }
                    }
                    
                    // Added before any other object, so the management server comes first in the
                    // result.
                    lstAllObj.Add(mgmt);
                }
                #endregion

                #region site 그리기

                List<BaseObj> lstSite = null;

                // A null reply adds no sites and skips FindTopSiteUID.
                lstSite = m_WebSrvManager.SelectSiteList(nSMKey);

                if (lstSite != null)
                {
                    lstAllObj.AddRange(lstSite);

                    // FindTopSiteUID receives only this server's site list together with its key.
                    FindTopSiteUID(lstSite, nSMKey);
                }

                #endregion

                #region usergroup 그리기

                List<BaseObj> lstGroup = null;
                // RS loads the full user-group list. A player asking about a server other than its
                // login server uses the group cached from that server's login. Other models, and a
                // player asking about its own login server, add no group here.
                if (CommUtil.GetModelType() == MODEL_TYPE.VISION_RS)
                {
                    lstGroup = m_WebSrvManager.SelectUserGroupList(nSMKey);
                }
                else if (CommUtil.GetModelType() == MODEL_TYPE.VISION_PLAYER && m_LogInUser.m_nLogInSMKey != nSMKey)
                {
                    lstGroup = new List<BaseObj>();
                    // Takes the first entry that has a group, logged in successfully and matches
                    // nSMKey. The break limits this to one group; for example, two matching
                    // entries contribute only the first one's group.
                    for (int Cnt = 0; Cnt < m_LogInUser.m_lstServerInfo.Count; Cnt++)
                    {
                        if (m_LogInUser.m_lstServerInfo[Cnt].m_LogInUserGroup != null)
                        {
                            if (m_LogInUser.m_lstServerInfo[Cnt].m_bLogInOk == true)
                            {
                                if (m_LogInUser.m_lstServerInfo[Cnt].m_nSMKey == nSMKey)
                                {
                                    lstGroup.Add(m_LogInUser.m_lstServerInfo[Cnt].m_LogInUserGroup);
                                    break;
                                }
                            }
                        }
                    }
                }

                if (lstGroup != null)
                {
                    lstAllObj.AddRange(lstGroup);
                }

                #endregion

                #region fed site 그리기

                List<BaseObj> lstFedSite = null;

                // Federation sites are requested for every model type.
                lstFedSite = m_WebSrvManager.GetFederationSiteList(nSMKey);

                if (lstFedSite != null)
                {
                    lstAllObj.AddRange(lstFedSite);
                }

                #endregion

                #region user 그리기

                List<BaseObj> lstUser = new List<BaseObj>();

                // RS collects the users of the login group first, then the users of each group in
                // lstGroup. The combined list is not de-duplicated, so a user returned by two
                // queries appears twice.
                if (CommUtil.GetModelType() == MODEL_TYPE.VISION_RS)
                {
                    List<BaseObj> lstTemp = m_WebSrvManager.SelectUserList(nSMKey, m_LogInUserGroup.Uuid);

                    if (lstTemp != null)
                    {
                        lstUser.AddRange(lstTemp);
                    }

                    if (lstGroup != null)
                    {
                        for (int Cnt = 0; Cnt < lstGroup.Count; Cnt++)
                        {
                            lstTemp = m_WebSrvManager.SelectUserList(nSMKey, lstGroup[Cnt].Uuid);
                            if (lstTemp != null)
                            {
                                lstUser.AddRange(lstTemp);
                            }
                        }
                    }
                }
                else if (CommUtil.GetModelType() == MODEL_TYPE.VISION_PLAYER && m_LogInUser.m_nLogInSMKey != nSMKey)
                {
                    // Same lookup as for groups: the first logged-in entry for nSMKey that has a
                    // user, giving at most one user.
                    for (int Cnt = 0; Cnt < m_LogInUser.m_lstServerInfo.Count; Cnt++)
                    {
                        if (m_LogInUser.m_lstServerInfo[Cnt].m_LogInUser != null)
                        {
                            if (m_LogInUser.m_lstServerInfo[Cnt].m_bLogInOk == true)
                            {
                                if (m_LogInUser.m_lstServerInfo[Cnt].m_nSMKey == nSMKey)
                                {
                                    lstUser.Add(m_LogInUser.m_lstServerInfo[Cnt].m_LogInUser);
                                    break;
                                }
                            }
                        }
                    }
                }

                if (lstUser != null)
                {
                    lstAllObj.AddRange(lstUser);
                }

                #endregion

                #region order 그리기

                // Site ordering is loaded for RS and player only; other models keep whatever
                // m_lstOrdering the site objects arrived with.
                if (CommUtil.GetModelType() == MODEL_TYPE.VISION_RS)
                {
                    for (int cnt = 0; cnt < lstAllObj.Count; ++cnt)
                    {
                        // Matches on the exact runtime type, so objects of classes derived from
                        // UserGroup or Site are not matched. The UserGroup branch only reads the
                        // uuid.
                        if (lstAllObj[cnt].GetType() == typeof(UserGroup))
                        {
                            Guid guidUserGroup = lstAllObj[cnt].Uuid;
                        }
                        else if (lstAllObj[cnt].GetType() == typeof(Site))
                        {
                            Guid guidSite = lstAllObj[cnt].Uuid;
                            // 사이트Order       
                            List<Site.Ordering> lstOrderSite = m_WebSrvManager.SelectOrdering(nSMKey, lstAllObj[cnt].Uuid);
                            // A null reply leaves the site's ordering as it was; otherwise the
                            // ordering is replaced, not merged.
                            if (lstOrderSite != null)
                            {
                                ((Site)lstAllObj[cnt]).m_lstOrdering.Clear();
                                ((Site)lstAllObj[cnt]).m_lstOrdering.AddRange(lstOrderSite);
                            }
                        }
                    }
                }
                else if (CommUtil.GetModelType() == MODEL_TYPE.VISION_PLAYER)
                {
                    // foreach is fine here because only the Site objects change, not lstAllObj
                    // itself.
                    foreach (BaseObj objSite in lstAllObj)
                    {
                        if (objSite.GetType() == typeof(Site))
                        {
                            Guid guidSite = objSite.Uuid;

                            // 사이트Order       
                            List<Site.Ordering> lstOrderSite = m_WebSrvManager.SelectOrdering(nSMKey, objSite.Uuid);
                            if (lstOrderSite != null)
                            {
                                ((Site)objSite).m_lstOrdering.Clear();
                                ((Site)objSite).m_lstOrdering.AddRange(lstOrderSite);
                            }
                        }
                    }
                }

                #endregion

                #region even table 그리기   

                List<BaseObj> lstEventActionTemp = null;
                // Event-action tables are loaded for RS only; for other models the list stays null
                // and nothing is added.
                if (CommUtil.GetModelType() == MODEL_TYPE.VISION_RS)
                {
                    lstEventActionTemp = m_WebSrvManager.SelectAllEventActionTable(nSMKey);
                }
                if (lstEventActionTemp != null)
                {
                    foreach (BaseObj obj in lstEventActionTemp)
                    {
                        lstAllObj.Add(obj);
                    }
                }

                #endregion

                #region Layout 그리기   

                List<BaseObj> lstLayout = null;
                {
                    // Looked up for every model but used only by models other than RS and
                    // advanced.
                    Guid guidUserGroup = FindLogInUserGroupUID(nSMKey);

                    // The second argument differs by model: RS passes nSMKey itself, advanced
                    // passes the uuid of m_LogInUserGroup, and the others pass the group found for
                    // nSMKey.
                    if (CommUtil.GetModelType() == MODEL_TYPE.VISION_RS)
                        lstLayout = m_WebSrvManager.SelectLayoutList(nSMKey, nSMKey);
                    else if (CommUtil.GetModelType() == MODEL_TYPE.VISION_ADVANCED)
                        lstLayout = m_WebSrvManager.SelectLayoutList(nSMKey, m_LogInUserGroup.Uuid);
                    else
                        lstLayout = m_WebSrvManager.SelectLayoutList(nSMKey, guidUserGroup);

                    if (lstLayout != null)
                    {
                        #region map 그리기
                        for (int nCnt = 0; nCnt < lstLayout.Count; nCnt++)
                        {
                            // Each entry is cast to Layout. An entry of another type throws
                            // InvalidCastException, which sends control to the catch block with
                            // the objects gathered so far.
                            Layout DataLayout = (Layout)lstLayout[nCnt];
                            // Map, CAI and object-search layouts go through SelectMapInfo before
                            // they are added.
                            if (DataLayout.m_nScreenMode == SCREEN_MODE.LAYOUT_MAP || 
                                DataLayout.m_nScreenMode == SCREEN_MODE.LAYOUT_CAI || 
                                DataLayout.m_nScreenMode == SCREEN_MODE.LAYOUT_OBJSEARCH)
                            {
                                Guid guidLayout = DataLayout.Uuid;

                                m_WebSrvManager.SelectMapInfo(nSMKey, DataLayout, true);
                            }
                            // Every layout is added, whatever its screen mode.
                            lstAllObj.Add(lstLayout[nCnt]);
                        }
                        #endregion
                    }
                }

                #endregion

                #region mg 그리기

                MediaGateway mgatt = null;

                {
                    WebServiceStubDll.ComponentListStubModel mgList = new WebServiceStubDll.ComponentListStubModel();

                    // new Guid() equals Guid.Empty, so both uuid arguments are empty; the
                    // component type string is what selects media gateways.
                    int nMGReturn = m_WebSrvManager.GET_COMPONENT_LIST(nSMKey, "mediagateway", new Guid(), new Guid(), 0, 0, ref mgList);

                    // Components are converted only when the call returns RET_OK and the list
                    // object is not null. Each component yields one MediaGateway entry.
                    if (nMGReturn == (int)RETURN_TYPE.RET_OK && mgList != null)
                    {
                        foreach (ComponentStubModel comp in mgList.ComponentList)
                        {
                            mgatt = ObjConverter.convert(comp);
                            lstAllObj.Add(mgatt);
                        }
                    }
                }

                #endregion

                #region TS 그리기       

                // Transcoding servers are loaded only when the TRANSCODING capability is active,
                // using the same component query with the type "ts".
                if (LicenseHandler.CheckActivation(LICENSE_CAP.TRANSCODING))
                {
                    CommonLib.Channels.TransactionServer ts = null;

                    WebServiceStubDll.ComponentListStubModel tsList = new WebServiceStubDll.ComponentListStubModel();

                    int nTSReturn = m_WebSrvManager.GET_COMPONENT_LIST(nSMKey, "ts", new Guid(), new Guid(), 0, 0, ref tsList);

                    if (nTSReturn == (int)RETURN_TYPE.RET_OK && tsList != null)
                    {
                        foreach (ComponentStubModel comp in tsList.ComponentList)
                        {
                            ts = ObjConverter.convertTS(comp);
                            lstAllObj.Add(ts);
                        }
                    }
                }

                #endregion

                #region device & CAM & SENSOR & RELAY & container 그리기

                WebServiceStubDll.DeviceListStubModel pStream = null;
                {
                    // These drive the paged device loops below. Each loop stops when a page has no
                    // Pagenation or its Nexthas is 0, or when the return code is not RET_OK.
                    bool bIsLoop = true;
                    uint nLoopCnt = 0;
                    // Three paths: RS runs two paged passes, the player, player-server, advanced
                    // and 4096 models run one or two, and every other model runs the remote pass,
                    // which can replace the whole list.
                    if (CommUtil.GetModelType() == MODEL_TYPE.VISION_RS)
                    {
                        while (bIsLoop)
                        {
                            nLoopCnt++;
                            pStream = new DeviceListStubModel();
                            int nStreamReturn = 0;

                            if (nStreamReturn == (int)RETURN_TYPE.RET_OK)
                            {
                                if (pStream != null && pStream.DeviceList != null)
                                {
                                    foreach (DeviceStubModel device in pStream.DeviceList)
                                    {
                                        Recorder recorder = null;
                                        lstAllObj.Add(recorder);
                                        // Channels are sorted by type: CAM, SENSOR, RELAY and EPOS
                                        // each go through their own ObjConverter method, and
                                        // channels of any other type are skipped.
                                        foreach (ChannelStubModel cameraStub in device.ChannelList.ChannelList)
                                        {
                                            if (cameraStub.type == (int)DEVICE.CAM)
                                            {
                                                Camera camera = ObjConverter.convertCamera(cameraStub);
                                                lstAllObj.Add(camera);
                                            }
                                            else if (cameraStub.type == (int)DEVICE.SENSOR)
                                            {
                                                Sensor sensor = ObjConverter.convertSensor(cameraStub);
                                                lstAllObj.Add(sensor);
                                            }
                                            else if (cameraStub.type == (int)DEVICE.RELAY)
                                            {
                                                Relay relay = ObjConverter.convertRelay(cameraStub);
                                                lstAllObj.Add(relay);
                                            }
                                            else if (cameraStub.type == (int)DEVICE.EPOS)
                                            {                                              
                                                Epos epos = ObjConverter.convertEpos(cameraStub);                                                                                                                    
                                                lstAllObj.Add(epos);
                                            }
                                        }
                                    }

                                }

                                // Paging is read even when DeviceList was null, so pStream must
                                // not be null at this point.
                                if (pStream.Pagenation == null || pStream.Pagenation.Nexthas == 0)
                                {
                                    bIsLoop = false;
                                }
                            }
                            else
                                bIsLoop = false;
                        }

                        // Resets the flag and counter so the second RS pass starts from the
                        // beginning.
                        bIsLoop = true;
                        nLoopCnt = 0;

                        while (bIsLoop)
                        {
                            nLoopCnt++;
                            pStream = new DeviceListStubModel();
                            int nStreamReturn = 0;

                            if (nStreamReturn == (int)RETURN_TYPE.RET_OK)
                            {
                                if (pStream != null && pStream.DeviceList != null)
                                {
                                    foreach (DeviceStubModel stubTotal in pStream.DeviceList)
                                    {
                                        Recorder recorder = null;

                                        // In this pass, device entries and their channels are
                                        // added only when the AUGM_MAP_VIEWER capability is
                                        // active. Without it, the pass walks the pages but adds
                                        // nothing.
                                        if (LicenseHandler.CheckActivation(LICENSE_CAP.AUGM_MAP_VIEWER))
                                        {
                                            lstAllObj.Add(recorder);
                                            foreach (ChannelStubModel cameraStub in stubTotal.ChannelList.ChannelList)
                                            {
                                                if (cameraStub.type == (int)DEVICE.CAM)
                                                {
                                                    Camera camera = ObjConverter.convertCamera(cameraStub);
                                                    lstAllObj.Add(camera);
                                                }
                                                else if (cameraStub.type == (int)DEVICE.SENSOR)
                                                {
                                                    Sensor sensor = ObjConverter.convertSensor(cameraStub);
                                                    lstAllObj.Add(sensor);
                                                }
                                                else if (cameraStub.type == (int)DEVICE.RELAY)
                                                {
                                                    Relay relay = ObjConverter.convertRelay(cameraStub);
                                                    lstAllObj.Add(relay);
                                                }
                                                else if (cameraStub.type == (int)DEVICE.EPOS)
                                                {
                                                    Epos epos = ObjConverter.convertEpos(cameraStub);
                                                    lstAllObj.Add(epos);
                                                }
                                            }
                                        }
                                    }

                                }

                                if (pStream.Pagenation == null || pStream.Pagenation.Nexthas == 0)
                                {
                                    bIsLoop = false;
                                }
                            }
                            else
                                bIsLoop = false;
                        }
                    }
                    else if (CommUtil.GetModelType() == MODEL_TYPE.VISION_PLAYER ||
                        CommUtil.GetModelType() == MODEL_TYPE.VISION_PLAYER_SERVER ||
                        CommUtil.GetModelType() == MODEL_TYPE.VISION_ADVANCED ||
                        (int)CommUtil.GetModelType() == MODEL_TYPE_EXTENDED)
                    {
                        // The player, player-server, advanced and 4096 models share this first
                        // pass.
                        while (bIsLoop)
                        {
                            DeviceListStubModel objTotalDevice = new DeviceListStubModel();
                            int nReturn = 0;
                            if (nReturn == (int)RETURN_TYPE.RET_OK)
                            {
                                #region Device List Set
                                if (objTotalDevice != null && objTotalDevice.DeviceList != null)
                                {
                                    foreach (DeviceStubModel stubTotal in objTotalDevice.DeviceList)
                                    {
                                        Recorder recorder = null;

                                        lstAllObj.Add(recorder);
                                        foreach (ChannelStubModel cameraStub in stubTotal.ChannelList.ChannelList)
                                        {
                                            if (cameraStub.type == (int)DEVICE.CAM)
                                            {
                                                Camera camera = ObjConverter.convertCamera(cameraStub);
                                                lstAllObj.Add(camera);
                                            }
                                            else if (cameraStub.type == (int)DEVICE.SENSOR)
                                            {
                                                Sensor sensor = ObjConverter.convertSensor(cameraStub);
                                                lstAllObj.Add(sensor);
                                            }
                                            else if (cameraStub.type == (int)DEVICE.RELAY)
                                            {
                                                Relay relay = ObjConverter.convertRelay(cameraStub);
                                                lstAllObj.Add(relay);
                                            }
                                            else if (cameraStub.type == (int)DEVICE.EPOS)
                                            {
                                                Epos epos = ObjConverter.convertEpos(cameraStub);                                                
                                                lstAllObj.Add(epos);
                                            }
                                        }
                                    }

                                    // Paging is checked only inside the non-null branch; a page
                                    // whose DeviceList is null ends the loop at once.
                                    if (objTotalDevice.Pagenation == null ||
                                        objTotalDevice.Pagenation.Nexthas == 0)
                                    {
                                        bIsLoop = false;
                                    }
                                }
                                else
                                {
                                    bIsLoop = false;
                                }
                                #endregion
                            }
                            else
                            {
                                bIsLoop = false;
                            }
                        }

                        #region RS 를 제외한 계정이 RS 의 디바이스를 가져오는 부분
                        // The second pass runs for the player, advanced and 4096 models, but not
                        // for the player server.
                        if (CommUtil.GetModelType() == MODEL_TYPE.VISION_PLAYER ||
                            CommUtil.GetModelType() == MODEL_TYPE.VISION_ADVANCED ||
                            (int)CommUtil.GetModelType() == MODEL_TYPE_EXTENDED)
                        {
                            // Resets the flag and counter for the second pass.
                            bIsLoop = true;
                            nLoopCnt = 0;

                            while (bIsLoop)
                            {
                                DeviceListStubModel objTotalDevice = new DeviceListStubModel();
                                int nReturn = 0;
                                if (nReturn == (int)RETURN_TYPE.RET_OK)
                                {
                                    #region Device List Set
                                    if (objTotalDevice != null && objTotalDevice.DeviceList != null)
                                    {
                                        foreach (DeviceStubModel stubTotal in objTotalDevice.DeviceList)
                                        {
                                            Recorder recorder = null;

                                            lstAllObj.Add(recorder);
                                            foreach (ChannelStubModel cameraStub in stubTotal.ChannelList.ChannelList)
                                            {
                                                if (cameraStub.type == (int)DEVICE.CAM)
                                                {
                                                    Camera camera = ObjConverter.convertCamera(cameraStub);
                                                    lstAllObj.Add(camera);
                                                }
                                                else if (cameraStub.type == (int)DEVICE.SENSOR)
                                                {
                                                    Sensor sensor = ObjConverter.convertSensor(cameraStub);
                                                    lstAllObj.Add(sensor);
                                                }
                                                else if (cameraStub.type == (int)DEVICE.RELAY)
                                                {
                                                    Relay relay = ObjConverter.convertRelay(cameraStub);
                                                    lstAllObj.Add(relay);
                                                }
                                                else if (cameraStub.type == (int)DEVICE.EPOS)
                                                {
                                                    Epos epos = ObjConverter.convertEpos(cameraStub);                                                        
                                                    lstAllObj.Add(epos);
                                                }
                                            }
                                        }

                                        if (objTotalDevice.Pagenation == null ||
                                            objTotalDevice.Pagenation.Nexthas == 0)
                                        {
                                            bIsLoop = false;
                                        }
                                    }
                                    else
                                    {
                                        bIsLoop = false;
                                    }
                                    #endregion
                                }
                                else
                                {
                                    bIsLoop = false;
                                }
                            }
                        }
                        #endregion

                    }
                    else
                    {
                        //Remote 용 디바이스만 로드

                        while (bIsLoop)
                        {
                            nLoopCnt++;
                            pStream = new DeviceListStubModel();

                            int nReturn = 0;

                            if (nReturn == (int)RETURN_TYPE.RET_OK)
                            {
                                if (pStream != null && pStream.DeviceList != null)
                                {
                                    // Any non-empty page makes lstAllObj a new list, dropping
                                    // everything from the earlier sections and earlier pages. For
                                    // example, with three non-empty pages, only the third page's
                                    // devices remain, followed by the sections below.
                                    if (pStream.DeviceList.Count > 0)
                                    {
                                        lstAllObj = new List<BaseObj>();
                                    }

                                    foreach (DeviceStubModel device in pStream.DeviceList)
                                    {
                                        Recorder recorder = null;
                                        lstAllObj.Add(recorder);
                                        foreach (ChannelStubModel cameraStub in device.ChannelList.ChannelList)
                                        {
                                            if (cameraStub.type == (int)DEVICE.CAM)
                                            {
                                                Camera camera = ObjConverter.convertCamera(cameraStub);
                                                lstAllObj.Add(camera);
                                            }
                                            else if (cameraStub.type == (int)DEVICE.SENSOR)
                                            {
                                                Sensor sensor = ObjConverter.convertSensor(cameraStub);
                                                lstAllObj.Add(sensor);
                                            }
                                            else if (cameraStub.type == (int)DEVICE.RELAY)
                                            {
                                                Relay relay = ObjConverter.convertRelay(cameraStub);
                                                lstAllObj.Add(relay);
                                            }
                                            else if (cameraStub.type == (int)DEVICE.EPOS)
                                            {
                                                Epos epos = ObjConverter.convertEpos(cameraStub);                                                
                                                lstAllObj.Add(epos);
                                            }
                                        }
                                    }

                                }

                                // As in the RS passes, paging is read outside the DeviceList
                                // check.
                                if (pStream.Pagenation == null || pStream.Pagenation.Nexthas == 0)
                                {
                                    bIsLoop = false;
                                }
                            }
                            else
                                bIsLoop = false;
                        }

                    }

                }

                #endregion

                #region Schedule 그리기
                {
                    // Schedules are loaded for RS and the player server only, with nSMKey passed
                    // as both key arguments.
                    if (CommUtil.GetModelType() == MODEL_TYPE.VISION_RS ||
                        CommUtil.GetModelType() == MODEL_TYPE.VISION_PLAYER_SERVER)
                    {
                        #region Schedule Data DB에서 얻어오기

                        List<BaseObj> lstScheduleList = m_WebSrvManager.SelectScheduleList(nSMKey, nSMKey);

                        List<BaseObj> lstNewScheduleList = new List<BaseObj>();
                        if (lstScheduleList != null)
                        {
                            for (int i = 0; i < lstScheduleList.Count; i++)
                            {
                                // Each entry is cast to ScheduleInfo; an entry of another type
                                // throws and ends the sequence in the catch block.
                                CommonLib.Channels.ScheduleInfo scheduleInfo = (CommonLib.Channels.ScheduleInfo)lstScheduleList[i];
                                // A daily schedule with no entries gets one default DailySchedule
                                // added in place, so every daily schedule in the result has at
                                // least one entry.
                                if ((scheduleInfo.m_nTimeCycle == CommonLib.Channels.ScheduleInfo.TIME_CYCLE.DAILY) &&
                                    (scheduleInfo.m_lstSchedule.Count == 0))
                                {
                                    scheduleInfo.m_lstSchedule.Add(new CommonLib.Channels.ScheduleInfo.DailySchedule());
                                }
                                lstNewScheduleList.Add(scheduleInfo);
                            }
                        }

                        // lstNewScheduleList is never null here, so all schedules are added in the
                        // order they were received.
                        if (lstNewScheduleList != null)
                        {
                            lstAllObj.AddRange(lstNewScheduleList);
                        }
                        #endregion
                    }
                }
                #endregion

                #region favorite. recordschedule 그리기

                {

                    // Looked up for every model, though only the player branch below uses it.
                    Guid guidLogInUser = FindLogInUserUID(nSMKey);

                    if (CommUtil.GetModelType() == MODEL_TYPE.VISION_PLAYER)
                    {
                        
                            List<BaseObj> lstFavorite = new List<BaseObj>();
                            // Loads the favorites of the user found for nSMKey; player only.
                            List<BaseObj> lstFavoriteTemp = m_WebSrvManager.SelectFavoriteList(nSMKey, guidLogInUser);
                            if (lstFavoriteTemp != null)
                            {
                                lstFavorite.AddRange(lstFavoriteTemp);
                            }

                            if (lstFavorite != null)
                            {
                                lstAllObj.AddRange(lstFavorite);
                            }
                        
                    }

                    ///////
                    //record schedule
                    ///////                
                    if (CommUtil.GetModelType() == MODEL_TYPE.VISION_RS)
                    {

                        List<BaseObj> lstRecord = new List<BaseObj>();
                        // Record schedules are loaded for RS only.
                        List<BaseObj> lstRecordTemp = m_WebSrvManager.SelectRecordScheduleList(nSMKey);
                        if (lstRecordTemp != null)
                        {
                            lstRecord.AddRange(lstRecordTemp);
                        }

                        if (lstRecord != null)
                        {
                            lstAllObj.AddRange(lstRecord);
                        }
                    }
                }

                #endregion

                #region decoderinfo 그리기

                {
                    List<BaseObj> lstDecoderServer = null;

                    if (CommUtil.GetModelType() == MODEL_TYPE.VISION_ADVANCED)
                    {
                        lstDecoderServer = null;
                        // Decoders are requested with the filter "total" and m_LogInVMDUuid, for
                        // the advanced model only. All returned decoders are added before the
                        // search below.
                        lstDecoderServer = m_WebSrvManager.GetSVMDecoderList(nSMKey, "total", m_LogInVMDUuid);
                        if (lstDecoderServer != null)
                        {
                            lstAllObj.AddRange(lstDecoderServer);

                            // foreach casts each element to DecoderServer, so an element of
                            // another type throws. m_VMDInfo must not be null here, or a
                            // NullReferenceException ends the sequence after the decoders were
                            // already added.
                            foreach (DecoderServer decoderServer in lstDecoderServer)
                            {
                                if (decoderServer.Uuid == m_VMDInfo.Uuid)
                                {
                                    // The shared m_VMDInfo is replaced by the matching decoder
                                    // from the list, so m_VMDInfo and that list entry become the
                                    // same instance. The break stops at the first match.
                                    m_VMDInfo = decoderServer;
                                    break;
                                }
                            }
                        }
                    }
                }

                #endregion    

                {                    
                    HAServer haServer = new HAServer(Guid.Empty, Guid.Empty);
                    ChannelListStubModel lstChannel = new ChannelListStubModel();   //DB용

                    #region LDAP 그리기   

                    // LDAP entries are loaded for RS only.
                    if (CommUtil.GetModelType() == MODEL_TYPE.VISION_RS)
                    {
                        List<BaseObj> lstLDAP = null;
                        lstLDAP = m_WebSrvManager.SelectLDAP(nSMKey);
                        if (lstLDAP != null)
                        {
                            lstAllObj.AddRange(lstLDAP);
                        }
                    }

                    #endregion  

                    #region GIS 그리기   

                    if (LicenseHandler.CheckActivation(LICENSE_CAP.GIS))
                    {
                        List<BaseObj> lstGis = new List<BaseObj>();
                        GISServerInfo infoGis = new GISServerInfo();
                        GisServerStubModel stubGis = new GisServerStubModel();
                    }

                    #endregion
                }
            }
            catch (Exception exc)
            {
                // Only the message is logged, at ERROR level. The exception is not rethrown, so a
                // failure shows up to callers only as a shorter list.
                LogManager.OutputDebugString((int)LOG_TYPE.ERROR, this,
                    "[EXCEPTION] Get All Object Fail : " + exc.Message);
            }

            // Never null; the list may be partial after an exception, or may have been replaced
            // during the remote device pass.
            return lstAllObj;
        }
    }
}
