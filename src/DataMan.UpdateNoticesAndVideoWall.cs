/*
 * Keeps the client in step with server-side changes, tracks configuration export and import
 * progress, and logs a video-wall decoder (VMD) in or registers it. Update notices reach the
 * client in three steps: changed ids are collected, current records are fetched through
 * m_WebSrvManager, and the converted objects are raised in one OnEvent call. RegisterCallBackFunc
 * routes web-service progress callbacks through CallBackFromWebServMan to the export or import
 * notifier, each of which answers with a copy of its stored request object.
 * LOGIN_VMD_FOR_IPVIDEOWALL and REGISTER_VMD_FOR_IPVIDEOWALL share m_VMDLogInLockObj and write the
 * same session fields. The login method depends on the registry values and m_LogInUserGroup that
 * registration sets.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using CommonLib.IManager;
using CommonLib.Channels;
using CommonLib.Control;
using System.Threading;
using WebServiceStubDll;
using LogLib;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using CommonMessageForms;
using System.Security.Authentication;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Sockets;


namespace DllDataMan
{
    public partial class DataMan : BaseMan
    {
        /// <summary>
        /// Raises an UPDATE event holding the current form of each changed channel. The event is
        /// raised even when the lookup fails or returns nothing, and then it carries an empty list.
        /// new Guid throws FormatException on a malformed uid or parent_uid. A repeated uid makes
        /// Dictionary.Add throw ArgumentException, so no event is raised.
        /// </summary>
        public void NotifyUpdateChannels(List<STW_CMS_DB_UPDATE> dbUpdateInfoList)
        {
            EventObj eventObj = new EventObj(EVENT_TYPE.UPDATE);
            // Maps each requested channel id to the parent id given in the notice. It is used
            // after the fetch because the parent is taken from the notice, not from the fetched
            // record.
            Dictionary<Guid, Guid> cameraChannelList = new Dictionary<Guid, Guid>();

            List<Guid> uuidList = new List<Guid>();

            foreach (var info in dbUpdateInfoList)
            {
                Guid cameraUuid = new Guid(info.uid);
                Guid parentUuid = new Guid(info.parent_uid);

                uuidList.Add(cameraUuid);
                cameraChannelList.Add(cameraUuid, parentUuid);
            }

            BaseChannel channel;
            Guid channelParentUuid;

            List<ChannelStubModel> stubList = new List<ChannelStubModel>();

            int res_val = m_WebSrvManager.GET_CHANNEL_GUID_LIST(DEFAULT_SM_KEY, uuidList, stubList);

            if (res_val == (int)HTTP_STATUS_CODE.OK)
            {
                if (stubList != null)
                {
                    foreach (var stub in stubList)
                    {
                        // camera
                        channel = null;
                        // Only camera, sensor, relay and encoding-device stubs are converted. Any
                        // other type leaves channel null and is skipped.
                        if (stub.type == (uint)CHANNEL_TYPE.CAMERA)
                        {
                            channel = ObjConverter.convertCamera(stub);
                        }
                        else if (stub.type == (uint)CHANNEL_TYPE.SENSOR)
                        {
                            channel = ObjConverter.convertSensor(stub);
                        }
                        else if (stub.type == (uint)CHANNEL_TYPE.RELAY)
                        {
                            channel = ObjConverter.convertRelay(stub);
                        }
                        else if (stub.type == (uint)CHANNEL_TYPE.ENCODING_DEVICE)
                        {
                            channel = ObjConverter.convertEpos(stub);
                        }

                        channelParentUuid = Guid.Empty;
                        // The lookup uses the converted channel's Uuid. If that Uuid was not among
                        // the requested ids, ParentUuid keeps whatever the converter set.
                        if (channel != null && cameraChannelList.TryGetValue(channel.Uuid, out channelParentUuid))
                        {
                            channel.ParentUuid = channelParentUuid;
                        }

                        if (channel != null)
                        {
                            eventObj.m_lstData.Add(channel);
                        }
                    }
                }
            }
            OnEvent(eventObj);
        }


        /// <summary>
        /// Same flow as NotifyUpdateChannels but for entities. There is no parent mapping, only
        /// live-video, playback-video and talk stubs become entities, and an UPDATE event is raised
        /// even when the fetch fails.
        /// </summary>
        public void NotifyUpdateEntities(List<STW_CMS_DB_UPDATE> dbUpdateInfoList)
        {
            EventObj eventObj = new EventObj(EVENT_TYPE.UPDATE);

            List<Guid> uuidList = new List<Guid>();

            foreach (var info in dbUpdateInfoList)
            {
                Guid entityUuid = new Guid(info.uid);

                uuidList.Add(entityUuid);
            }

            BaseEntity entity;

            List<EntityStubModel> stubList = new List<EntityStubModel>();

            int res_val = m_WebSrvManager.GET_ENTITY_GUID_LIST(DEFAULT_SM_KEY, uuidList, stubList);

            if (res_val == (int)HTTP_STATUS_CODE.OK)
            {
                if (stubList != null)
                {
                    foreach (var stub in stubList)
                    {
                        entity = null;
                        if (stub.type == (uint)ENTITY_TYPE.LIVE_VIDEO)
                        {
                            entity = ObjConverter.convertLiveVideoEntity(stub);
                        }
                        else if (stub.type == (uint)ENTITY_TYPE.PLAYBACK_VIDEO)
                        {
                            entity = ObjConverter.convertPlaybackVideoEntity(stub);
                        }
                        else if (stub.type == (uint)ENTITY_TYPE.TALK)
                        {
                            entity = ObjConverter.convertTalkEntity(stub);
                        }

                        if (entity != null)
                        {
                            eventObj.m_lstData.Add(entity);
                        }
                    }
                }
            }
            OnEvent(eventObj);
        }

        /// <summary>
        /// Compares the logged-in user's server list with the new one. A saved server that still
        /// appears unchanged passes its session state to its new entry. A saved server that does
        /// not appear gets a logout notice for its SM key.
        /// </summary>
        public void CheckServerInfoList(ref User userInfo)
        {
            try
            {
                List<Guid> lstSMKey = new List<Guid>();
                List<User.ServerInfo> lstServerInfo = new List<CommonLib.Channels.User.ServerInfo>();

                bool bFind = false;
                // Example: saved servers A and B, new list holds A with the same IP, port, id and
                // password. A's login flag, SM key and copies of its user group and user go onto
                // the new A entry. B's SM key is queued for a logout notice.
                for (int nFindOld = 0; nFindOld < m_LogInUser.m_lstServerInfo.Count; nFindOld++)
                {
                    bFind = false;
                    User.ServerInfo oldServerInfo = m_LogInUser.m_lstServerInfo[nFindOld];
                    // All four fields must match, and only the first matching new entry receives
                    // the state because of the break.
                    for (int nFind = 0; nFind < userInfo.m_lstServerInfo.Count; nFind++)
                    {
                        User.ServerInfo newserverInfo = userInfo.m_lstServerInfo[nFind];
                        if (oldServerInfo.m_strServerIp == newserverInfo.m_strServerIp)
                        {
                            if (oldServerInfo.m_nServerPort == newserverInfo.m_nServerPort)
                            {
                                if (oldServerInfo.m_strId == newserverInfo.m_strId)
                                {
                                    if (oldServerInfo.m_strPassword == newserverInfo.m_strPassword)
                                    {
                                        bFind = true;
                                        newserverInfo.m_bLogInOk = oldServerInfo.m_bLogInOk;
                                        newserverInfo.m_nSMKey = oldServerInfo.m_nSMKey;
                                        newserverInfo.m_LogInUserGroup = oldServerInfo.m_LogInUserGroup.Copy();
                                        newserverInfo.m_LogInUser = oldServerInfo.m_LogInUser.Copy();

                                        break;
                                    }
                                }
                            }
                        }
                    }

                    if (bFind == false)
                    {
                        lstSMKey.Add(oldServerInfo.m_nSMKey);
                    }
                }
                // Notices are raised only after every saved server has been compared, one
                // CONNECTION event per unmatched SM key, with SERVER_LOGOUT in m_nParam.
                for (int nNotice = 0; nNotice < lstSMKey.Count; nNotice++)
                {
                    // 원격 서버에 로그아웃 메시지 전송
                    EventObj eventObj = new EventObj(EVENT_TYPE.CONNECTION, SUB_EVENT_TYPE.OPERATION_NOTICE);
                    eventObj.m_Uuid = lstSMKey[nNotice];
                    eventObj.m_nParam = (int)FUNC_CODE.SERVER_LOGOUT;
                    OnEvent(eventObj);
                 }
            }
            catch (Exception e)
			{

			}
        }

        /// <summary>
        /// Dispatches a web-service callback by function number. Any other number is ignored, and
        /// nErrorCode is passed on only for uploads.
        /// </summary>
        public void CallBackFromWebServMan(int FuncNo, UInt32 nProgress, int nErrorCode)
        {
            // Export
            if (FuncNo == (int)CALLBACK.CALLBACK_NOTIFY_FILE_DOWNLOAD_PROGRESS)
            {
                NotifyExportFileDownloadProgress(nProgress);
            }

            // Import
            else if (FuncNo == (int)CALLBACK.CALLBACK_NOTIFY_FILE_UPLOAD_PROGRESS)
            {
                NotifyImportFileUploadProgress(nProgress, nErrorCode);
            }
        }

        /// <summary>
        /// Wraps CallBackFromWebServMan in a Dele_WebServCallBack delegate and hands that delegate
        /// to m_WebSrvManager, which is how the two progress notifiers get called.
        /// </summary>
        public void RegisterCallBackFunc()
        {
            Dele_WebServCallBack funcPtr = new Dele_WebServCallBack(CallBackFromWebServMan);
            IntPtr intptrDelegate = Marshal.GetFunctionPointerForDelegate(funcPtr);
            m_WebSrvManager.SetCallBackFunc(funcPtr);
        }

        /// <summary>
        /// Reports export progress on m_ExportReqObj. It expects a CfgExport at index 0 of
        /// m_lstData, otherwise the index or cast throws. Example: 37 gives PROGRESS with
        /// m_nProgress 37, and 100 gives SUCCESS.
        /// </summary>
        public void NotifyExportFileDownloadProgress(UInt32 nProgress)
        {
            if (nProgress == 100)
            {
                m_ExportReqObj.m_nResCode = RES_CODE.SUCCESS;
            }
            else
            {
                m_ExportReqObj.m_nResCode = RES_CODE.PROGRESS;
            }

            CfgExport cfgExport = (CfgExport)m_ExportReqObj.m_lstData[0];
            cfgExport.m_nProgress = nProgress;
            // The list is reduced to the single updated CfgExport, so any other items are dropped
            // before the copy is sent.
            m_ExportReqObj.m_lstData.Clear();
            m_ExportReqObj.m_lstData.Add(cfgExport);

            RequestObj sendObj = m_ExportReqObj.Copy();
            OnResponseEx(sendObj);
        }

        /// <summary>
        /// Reports import progress on m_ImportReqObj, which must hold a CfgImport at index 0.
        /// nErrorCode matters only at 100.
        /// </summary>
        public void NotifyImportFileUploadProgress(UInt32 nProgress, int nErrorCode)
        {
            // At 100, error 0 gives WARNING_2 and no restart. Error 2 gives WARNING_4, and any
            // other error stays SUCCESS. Both of those restart the database import and set
            // m_nStatus to STOPPED.
            if (nProgress == 100)
            {
                m_ImportReqObj.m_nResCode = RES_CODE.SUCCESS;
                if (nErrorCode == 0)
                {
                    m_ImportReqObj.m_nResCode = RES_CODE.SV_CONFIG_IMPORT_COMPLETE_WARNING_2;
                }
                else if (nErrorCode == 2)
                {
                    m_ImportReqObj.m_nResCode = RES_CODE.SV_CONFIG_IMPORT_COMPLETE_WARNING_4;
                }
                m_bImporting = false;
                if (m_ImportReqObj.m_nResCode != RES_CODE.SV_CONFIG_IMPORT_COMPLETE_WARNING_2)
                {
                    m_WebSrvManager.DBImportRestart();
                    m_nStatus = SERVICE_STATUS.STOPPED;
                }
            }
            else
            {
                // Any report below 100 marks an import as running. The 100 branch clears the flag
                // again.
                if (!m_bImporting)
                {
                    m_bImporting = true;
                }
                m_ImportReqObj.m_nResCode = RES_CODE.PROGRESS;
            }

            CfgImport cfgImport = (CfgImport)m_ImportReqObj.m_lstData[0];
            cfgImport.m_nProgress = nProgress;
            m_ImportReqObj.m_lstData.Clear();
            m_ImportReqObj.m_lstData.Add(cfgImport);

            RequestObj sendObj = m_ImportReqObj.Copy();
            OnResponseEx(sendObj);
        }

        public void NotifyDBInitializeProgress(UInt32 nProgress)
        {
        }

        /// <summary>
        /// Replaces a site's device ordering and raises an UPDATE_ORDER event carrying that site.
        /// An empty list changes nothing and raises nothing.
        /// </summary>
        public void NotifyOrdering(List<ordering> orderingList)
        {
            if(orderingList.Count == 0)
            {
                return;
            }

            // The site comes from the first entry's site_id only. Every entry's ordering is stored
            // on that site.
            Site site = (Site)m_DataCenter.GetChannel(new Guid(orderingList[0].site_id));

            List<Site.Ordering> lstOrdering = new List<Site.Ordering>();

            for (int i = 0; i < orderingList.Count; ++i)
            {
                Site.Ordering tempOrdering = new Site.Ordering();
                tempOrdering.m_nDeviceID = new Guid(orderingList[i].component_id);
                // The cast is unchecked by default, so a negative ordering_num wraps, for example
                // -1 becomes 4294967295.
                tempOrdering.m_nOrderingNumber = (UInt32)orderingList[i].ordering_num;

                lstOrdering.Add(tempOrdering);
            }
            // Clear then AddRange replaces the whole ordering rather than merging with the old
            // entries.
            site.m_lstOrdering.Clear();
            site.m_lstOrdering.AddRange(lstOrdering);


            //이벤트 만들고 이벤트 Onevent에 호출해줘야 클라이언트에서 작동함.
            EventObj eventObj = new EventObj(EVENT_TYPE.UPDATE, SUB_EVENT_TYPE.UPDATE_ORDER);
            eventObj.m_lstData.Add(site);

            OnEvent(eventObj);
        }

        /// <summary>
        /// Logs the VMD in against the management server stored in the registry. Each step must
        /// succeed before the next one runs. A run through every step returns -1, and each failed
        /// check returns VMD_LOGIN_FAILED.
        /// </summary>
        public int LOGIN_VMD_FOR_IPVIDEOWALL(DecoderServer vmdInfo)
        {
            // Serializes with REGISTER_VMD_FOR_IPVIDEOWALL, since both methods rebuild the same
            // web and MQ sessions and session fields.
            Monitor.Enter(m_VMDLogInLockObj);
            try
            {
                int nError = 0;
                string strSMAddress = "127.0.0.1";
                int nSMPort = 9999;

                // These registry values are written by REGISTER_VMD_FOR_IPVIDEOWALL. An unreadable
                // or empty address, or a port of 0, ends the login.
                if (CommUtil.GetRegValue("SVM(VMD)\\SMAddress", ref strSMAddress) == false || strSMAddress.Length == 0)
                {
                    Monitor.Exit(m_VMDLogInLockObj);
                    return (int)RES_CODE.VMD_LOGIN_FAILED;
                }

                if (CommUtil.GetRegValue("SVM(VMD)\\SMPort", ref nSMPort) == false || nSMPort == 0)
                {
                    Monitor.Exit(m_VMDLogInLockObj);
                    return (int)RES_CODE.VMD_LOGIN_FAILED;
                }

                m_WebSrvManager.AddWebSession(DEFAULT_SM_KEY);
                m_WebSrvManager.SetWebServerInfo(DEFAULT_SM_KEY, strSMAddress, nSMPort);

                m_MQManager.AddMQSession(DEFAULT_SM_ZERO);

     

                // m_VMDInfo is set before DeviceLogin, so it holds vmdInfo even when the login
                // later fails.
                m_VMDInfo = vmdInfo;

                Guid smKey;
                smKey = Guid.Empty;

                // VMD LOG IN
                nError = m_WebSrvManager.DeviceLogin(m_VMDInfo, ref smKey);
                if (nError != 0)
                {
                    Monitor.Exit(m_VMDLogInLockObj);
                    return (int)RES_CODE.VMD_LOGIN_FAILED;
                }

      

                string kmsKey = "";

                string strKey = m_VMDInfo.Uuid.ToString();
                // The authorization key is the VMD's Uuid as text, paired with an empty KMS key.
                m_WebSrvManager.SetAuthorizationKeyInfo(strKey, kmsKey);

     

                Guid VMDSMKey = DEFAULT_SM_KEY;
                // The user group is not fetched here. It must already be set, for example by a
                // successful REGISTER_VMD_FOR_IPVIDEOWALL, and login stops if it is null.
                if (m_LogInUserGroup == null)
                {
                    Monitor.Exit(m_VMDLogInLockObj);
                    return (int)RES_CODE.VMD_LOGIN_FAILED;
                }

                // MOM 서버 접속

                string clientIP = "";
                uint nClientPort = 0;
                // InitMOMStub reports back the client IP, which is kept in m_strClientIP and
                // passed on to SetSessionID.
                bool bRes = m_MQManager.InitMOMStub(DEFAULT_SM_ZERO, strSMAddress, 7676, ref clientIP, ref nClientPort);
                if (!bRes)
                {
                    Monitor.Exit(m_VMDLogInLockObj);
                    return (int)RES_CODE.VMD_LOGIN_FAILED;
                }

                m_strClientIP = clientIP;

                ManagementServer mgmt = new ManagementServer(Guid.Empty, Guid.Empty);
                ClientConfig clientConfig = new ClientConfig(Guid.Empty, Guid.Empty);
                GISServerInfo gisInfo = new GISServerInfo();

                m_WebSrvManager.SelectMgmt(DEFAULT_SM_KEY, ref mgmt, ref clientConfig, ref gisInfo);

                m_LogInFunc.SetServerInfo(false, strSMAddress, nSMPort);
                // The web session ID is handed to the MQ session so that both channels share one
                // session. The MQ session key is then switched from DEFAULT_SM_ZERO to
                // DEFAULT_SM_KEY before PostLogin.
                m_strSessionID = m_WebSrvManager.GetSessionID();
                m_MQManager.SetSessionID(DEFAULT_SM_ZERO, clientIP, m_strSessionID, m_VMDInfo.Uuid, smKey);
                m_MQManager.ChangeSMKey(DEFAULT_SM_ZERO, DEFAULT_SM_KEY);

                // VMD 조작자 권한을 이용하여 CMS LOG IN
                m_LogInVMDUuid = m_VMDInfo.Uuid;
                string strUserPassword = "";
                // Logs in as the VMD with its user group's Uuid and an empty password.
                m_MQManager.PostLogin(DEFAULT_SM_KEY, m_VMDInfo.Uuid, m_LogInUserGroup.Uuid, strUserPassword);

                Monitor.Exit(m_VMDLogInLockObj);
                return -1;
            }
            finally
            {
                // Every return above releases the lock itself; this releases it when a call throws.
                if (Monitor.IsEntered(m_VMDLogInLockObj))
                    Monitor.Exit(m_VMDLogInLockObj);
            }
        }

        /// <summary>
        /// Registers a VMD with the management server given in regInfo and then logs it in. On full
        /// success it returns SUCCESS and otherwise VMD_LOGIN_FAILED.
        /// </summary>
        public int REGISTER_VMD_FOR_IPVIDEOWALL(DecoderServer vmdInfo, RegisterToSM regInfo)
        {
            Monitor.Enter(m_VMDLogInLockObj);
            try
            {
                int nError = 0;
                string strSMAddress = regInfo.m_strSMIPAddr;
                int nSMPort = (int)regInfo.m_nSMPort;

                // The address and port are saved before any server call, so a failed registration
                // still leaves them for a later LOGIN_VMD_FOR_IPVIDEOWALL.
                CommUtil.SetRegValue("SVM(VMD)\\SMAddress", strSMAddress);
                CommUtil.SetRegValue("SVM(VMD)\\SMPort", nSMPort);

                m_WebSrvManager.AddWebSession(DEFAULT_SM_KEY);
                m_WebSrvManager.SetWebServerInfo(DEFAULT_SM_KEY, strSMAddress, nSMPort);
                m_MQManager.AddMQSession(DEFAULT_SM_ZERO);

                int error_code = 0;
                Guid smKey;

                smKey = Guid.Empty;

                // The caller's vmdInfo is changed in place with the group, parent, name and
                // description from regInfo.
                vmdInfo.m_UserGroupUuid = regInfo.m_UserGroupUuid;
                vmdInfo.ParentUuid = regInfo.ParentUuid;
                vmdInfo.Name = regInfo.m_strName;
                vmdInfo.Description = regInfo.m_strDescription;

                // VMD 정보를 등록
                string key = "";
                m_WebSrvManager.SetVMDWebServiceStubInfo(strSMAddress, string.Format("{0}", nSMPort), "", key, "");

                // Pre-registration, device login and monitor pre-registration run in that order.
                // The first non-zero result ends registration.
                nError = m_WebSrvManager.PreRegisterDecoder(vmdInfo);
                if (nError != 0)
                {
                    Monitor.Exit(m_VMDLogInLockObj);
                    return (int)RES_CODE.VMD_LOGIN_FAILED;
                }

                // VMD 기본 정보를 조회
                error_code = m_WebSrvManager.DeviceLogin(vmdInfo, ref smKey);
                if (error_code != 0)
                {
                    Monitor.Exit(m_VMDLogInLockObj);
                    return (int)RES_CODE.VMD_LOGIN_FAILED;
                }

                // VMD에 접근할 수 있는 사용자 조회
                error_code = m_WebSrvManager.PreRegisterDecoderMonitor(vmdInfo);
                if (error_code != 0)
                {
                    Monitor.Exit(m_VMDLogInLockObj);
                    return (int)RES_CODE.VMD_LOGIN_FAILED;
                }

                string kmsKey = "";

                string strKey = string.Format("{0}", vmdInfo.Uuid);
                m_WebSrvManager.SetAuthorizationKeyInfo(strKey, kmsKey);

                // FindSMKey maps the smKey returned by DeviceLogin to the SM key that SelectUnit
                // uses.
                Guid VMDSMKey = FindSMKey(smKey);

                // VMD 권한 정보 획득
                m_LogInUserGroup = (UserGroup)m_WebSrvManager.SelectUnit(VMDSMKey, smKey, typeof(UserGroup));
                if (m_LogInUserGroup == null)
                {
                    Monitor.Exit(m_VMDLogInLockObj);
                    return (int)RES_CODE.VMD_LOGIN_FAILED;
                }

                // MOM 서버 접속

                string clientIP = "";
                uint nClientPort = 0;
                bool bRes = m_MQManager.InitMOMStub(DEFAULT_SM_ZERO, strSMAddress, 7676, ref clientIP, ref nClientPort);
                if (!bRes)
                {
                    Monitor.Exit(m_VMDLogInLockObj);
                    return (int)RES_CODE.VMD_LOGIN_FAILED;
                }

                m_strClientIP = clientIP;

                ManagementServer mgmt = new ManagementServer(Guid.Empty, Guid.Empty);
                ClientConfig clientConfig = new ClientConfig(Guid.Empty, Guid.Empty);
                GISServerInfo gisInfo = new GISServerInfo();

                m_WebSrvManager.SelectMgmt(DEFAULT_SM_KEY, ref mgmt, ref clientConfig, ref gisInfo);

                m_LogInFunc.SetServerInfo(false, strSMAddress, nSMPort);
                m_strSessionID = m_WebSrvManager.GetSessionID();
                m_MQManager.SetSessionID(DEFAULT_SM_ZERO, clientIP, m_strSessionID, vmdInfo.Uuid, smKey);
                m_MQManager.ChangeSMKey(DEFAULT_SM_ZERO, DEFAULT_SM_KEY);

                // VMD 조작자 권한을 이용하여 CMS LOG IN
                m_LogInVMDUuid = vmdInfo.Uuid;
                string strUserPassword = "";
                m_MQManager.PostLogin(DEFAULT_SM_KEY, vmdInfo.Uuid, m_LogInUserGroup.Uuid, strUserPassword);
                // Unlike the login path, m_VMDInfo is replaced only after every step has
                // succeeded.
                m_VMDInfo = vmdInfo;
                Monitor.Exit(m_VMDLogInLockObj);
                return (int)RES_CODE.SUCCESS;
            }
            finally
            {
                // Every return above releases the lock itself; this releases it when a call throws.
                if (Monitor.IsEntered(m_VMDLogInLockObj))
                    Monitor.Exit(m_VMDLogInLockObj);
            }
        }
    }
}
