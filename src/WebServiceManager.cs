/*
 * Keeps a set of web service sessions, each a WebServiceImplementation identified by a Guid key,
 * and passes the program's login, query, update, file and log requests to one of them.
 * AddWebSession appends a session and a matching SMServerInfo together, so position i in one list
 * belongs to position i in the other, and GetWebSessionIndex turns a key back into that position.
 * Methods that take nSMKey use the looked-up session. Most of the others go straight to the
 * session at the fixed position CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION. Sessions must be added
 * before any request reaches them, and Release empties both lists, so sessions must be added again
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using LogLib;
using CommonLib;
using CommonLib.Control;

namespace DllDataMan
{
    /// <summary>
    /// Holds no server state of its own: every result, return code and ref value comes from the
    /// selected WebServiceImplementation and is passed back unchanged, apart from the few guarded
    /// methods that return their own fallback value.
    /// </summary>
    public class WebServiceManager
    {
        /// <summary>
        /// Session objects in the order they were added; position i pairs with ltSMServerInfo[i],
        /// and master-session calls index this list with the LOGIN_MASTER_SESSION constant.
        /// </summary>
        List<WebServiceImplementation> ltWebserviceImpl;
        /// <summary>
        /// Key-to-position records, kept parallel to ltWebserviceImpl; only AddWebSession appends
        /// to it and only Release clears it.
        /// </summary>
        List<SMServerInfo> ltSMServerInfo;
        public WebServiceManager()
        {
            // Both lists start empty, so an AddWebSession call is needed before any indexed call;
            // indexing an empty List throws ArgumentOutOfRangeException.
            ltSMServerInfo = new List<SMServerInfo>();
            ltWebserviceImpl = new List<WebServiceImplementation>();
        }

        /// <summary>
        /// Runs during garbage collection and performs the same teardown as an explicit Release
        /// call.
        /// </summary>
        ~WebServiceManager()
        {
            Release();
        }

        /// <summary>
        /// Releases each session before clearing the list, so every session gets its own Release
        /// call before the manager drops its references; the null checks let the method run more
        /// than once, including from the finalizer after an explicit call.
        /// </summary>
        public void Release()
        {
            if (ltWebserviceImpl != null)
            {
                for (int i = 0; i < ltWebserviceImpl.Count; i++)
                {
                    ltWebserviceImpl[i].Release();
                }
                // Clearing after the loop rather than removing inside it keeps the indices stable
                // while each session is released.
                ltWebserviceImpl.Clear();
            }
            if (ltSMServerInfo != null)
            {
                // Cleared together with the session list so that the two lists stay the same
                // length, which GetWebSessionIndex depends on.
                ltSMServerInfo.Clear();
            }
        }

        /// <summary>
        /// Has exactly the effect of Release: every session is released and both lists are emptied.
        /// </summary>
        public void ClearAllSession()
        {
            Release();
        }

        /// <summary>
        /// Configures one session in a single call: the callback delegate, the message queue
        /// manager, the session name and ID, and the same user name and password twice, once as
        /// authorization key info and once with the group and user UIDs as login info.
        /// </summary>
        public void SetWebSessionInfo(Guid nSMKey, Dele_WebServCallBack d, MQManager stwMan, string strName, string strSessionID, string strUserName, string strPassword, Guid nUserGroupUID, Guid nUserUID)
        {
            // With no session registered the lookup yields 0, so the first indexer call below
            // throws; AddWebSession for this key has to come first.
            int nIndex = GetWebSessionIndex(nSMKey);

            ltWebserviceImpl[nIndex].SetCallBackFunc(d);
            ltWebserviceImpl[nIndex].SetActiveMQMan(stwMan);
            ltWebserviceImpl[nIndex].SetSessionInfo(strName, strSessionID);
            ltWebserviceImpl[nIndex].SetAuthorizationKeyInfo(strUserName, strPassword);
            ltWebserviceImpl[nIndex].SetLogInInfo(nUserGroupUID, nUserUID, strUserName, strPassword);
        }

        /// <summary>
        /// Linear scan comparing each stored record through IsSMKey; returns true on the first
        /// match and false for an empty list or no match.
        /// </summary>
        public bool IsExistWebSession(Guid nSMKey)
        {
            if (ltSMServerInfo.Count == 0) return false;

            for (int i = 0; i < ltSMServerInfo.Count; i++)
            {
                if (ltSMServerInfo[i].IsSMKey(nSMKey) == true) return true;
            }
            return false;
        }

        /// <summary>
        /// Duplicate keys are ignored, so calling this repeatedly for the same key leaves exactly
        /// one session for it.
        /// </summary>
        public void AddWebSession(Guid nSMKey)
        {
            if (IsExistWebSession(nSMKey) == false)
            {
                // The session is appended before its record, so Count - 1 below is the position of
                // the session just added.
                ltWebserviceImpl.Add(new WebServiceImplementation(nSMKey));

                // Stores the new session's position with the key; for example, adding keys A, B
                // and C in turn stores 0, 1 and 2.
                SMServerInfo newItem = new SMServerInfo((UInt32)(ltWebserviceImpl.Count - 1), nSMKey);
                ltSMServerInfo.Add(newItem);
            }
        }

        /// <summary>
        /// Returns the position of the first record whose key matches, used directly as an index
        /// into ltWebserviceImpl. With exactly one record it returns 0 without comparing keys. With
        /// no match, or an empty list, it also returns 0. Example: records A, B, C give 1 for B and
        /// 0 for an unknown key.
        /// </summary>
        public int GetWebSessionIndex(Guid nSMKey)
        {
            int nIndex = 0;

            // Shortcut for the single-session case: any key, matching or not, maps to the only
            // session.
            if (ltSMServerInfo.Count == 1) return 0;

            for (int i = 0; i < ltSMServerInfo.Count; i++)
            {
                // The loop position, not the index stored inside SMServerInfo, is returned; the
                // two agree because both lists only grow together in AddWebSession.
                if (ltSMServerInfo[i].IsSMKey(nSMKey) == true) 
                {
                    nIndex = i;
                    break;
                }
            }
            return nIndex;
        }

        /// <summary>
        /// Sets the message queue manager only on the master session; keyed sessions get theirs
        /// through SetWebSessionInfo.
        /// </summary>
        public void SetActiveMQMan(MQManager stwMan)
        {
            ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].SetActiveMQMan(stwMan);
        }

        /// <summary>
        /// Sets the callback delegate only on the master session, in the same way as
        /// SetActiveMQMan.
        /// </summary>
        public void SetCallBackFunc(Dele_WebServCallBack d)
        {
            ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].SetCallBackFunc(d);
        }

        /// <summary>
        /// Points the keyed session at a server URL and port; later keyed requests for this key go
        /// to that session.
        /// </summary>
        public void SetWebServerInfo(Guid nSMKey, string URL, int nPort)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            ltWebserviceImpl[nIndex].SetWebServerInfo(URL, nPort);
        }

        /// <summary>
        /// The SSL option is passed through as an unsigned number; its meaning is decided inside
        /// the session.
        /// </summary>
        public void SetWebServerSSLInfo(Guid nSMKey, UInt32 nSSLOption)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            ltWebserviceImpl[nIndex].SetWebServerSSLInfo(nSSLOption);
        }

        /// <summary>
        /// Unlike most keyed methods, this one checks for an empty list, so with no sessions the
        /// call does nothing instead of throwing.
        /// </summary>
        public void SetSessionInfo(Guid nSMKey, string strName, string strSessionID)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            // The lookup above has already returned 0 for an empty list; this guard is what keeps
            // index 0 from being used then.
            if (ltWebserviceImpl != null && ltWebserviceImpl.Count > 0)
            {
                ltWebserviceImpl[nIndex].SetSessionInfo(strName, strSessionID);
            }
        }

        /// <summary>
        /// Reads the session ID of the master session only, regardless of which keyed sessions
        /// exist.
        /// </summary>
        public string GetSessionID()
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].GetSessionID();
        }

        public string GetSessionName()
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].GetSessionName();
        }

        /// <summary>
        /// Returns the keyed session's Int32 status for the given address and port unchanged.
        /// </summary>
        public Int32 IsAliveServer(Guid nSMKey, string strIp, int nPort)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].IsAliveServer(strIp, nPort);
        }

        /// <summary>
        /// nSSLPort is passed by reference, so the session can write a port value back to the
        /// caller.
        /// </summary>
        public Int32 IsAliveServer_withSSL(Guid nSMKey, string strIp, int nPort, ref int nSSLPort)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].IsAliveServer_withSSL(strIp, nPort, ref nSSLPort);
        }

        /// <summary>
        /// The SSLInformation object is handed over as is; any filling of its fields happens in the
        /// session.
        /// </summary>
        public int SelectSSLInformation(Guid nSMKey, CommonLib.Control.SSLInformation sslInfo)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectSSLInformation(sslInfo);
        }

        /// <summary>
        /// Updates go through the master session, while SelectSSLInformation reads through a keyed
        /// one.
        /// </summary>
        public uint UpdateSSLInformation(CommonLib.Control.SSLInformation sslInfo)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateSSLInformation(sslInfo);
        }

        /// <summary>
        /// Database reset, import and export all go through the master session.
        /// </summary>
        public int DBReset()
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].DBReset();
        }

        /// <summary>
        /// nFileIndex identifies the file for the session's download call and is passed as given.
        /// </summary>
        public int FileDownload(string strFilePath, string strFileName, CommonLib.FILE_TYPE nFileType, string nFileIndex)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].FileDownload(strFilePath, strFileName, nFileType, nFileIndex);
        }

        /// <summary>
        /// nFileIndex is by reference, so the session can return the index it assigns to the
        /// uploaded file.
        /// </summary>
        public int FileUpload(string strFilePath, string strFileName, CommonLib.FILE_TYPE nFileType, ref string nFileIndex, string queryString)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].FileUpload(strFilePath, strFileName, nFileType, ref nFileIndex, queryString);
        }

        /// <summary>
        /// Looks up a file's index by name through the master session.
        /// </summary>
        public Int32 GetFileIndex(string strFileName)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].GetFileIndex(strFileName);
        }

        public int DBImportExecute(string strImportPath)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].DBImportExecute(strImportPath);
        }

        public int DBImportRestart()
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].DBImportRestart();
        }

        public int DBExportExecute(string strExportPath)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].DBExportExecute(strExportPath);
        }

        /// <summary>
        /// Same parameters as LogInRequest; every ref parameter is forwarded, so the session's
        /// login results (user, group and site UIDs, lock and password periods, failure count,
        /// session ID and license values) reach the caller.
        /// </summary>
        public int ForceLogInRequest(string strID, string strPwd, ref string LogInUserUID, ref string LogInUserGroupUID, ref string LogInSiteUID, ref uint LockTime, ref uint PasswordChangePeriod, string strIp, ref uint nLogInFailCnt, ref string strSessionID, ref uint nLicenseStatus, ref uint nLicenseFeatureID, ref uint nLicenseCap)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].ForceLogInRequest(strID, strPwd, ref LogInUserUID, ref LogInUserGroupUID, ref LogInSiteUID, ref LockTime, ref PasswordChangePeriod, strIp, ref nLogInFailCnt, ref strSessionID, ref nLicenseStatus, ref nLicenseFeatureID, ref nLicenseCap);
        }

        /// <summary>
        /// Login always uses the master session, so at least one session must have been added
        /// before calling it.
        /// </summary>
        public int LogInRequest(string strID, string strPwd, ref string LogInUserUID, ref string LogInUserGroupUID, ref string LogInSiteUID, ref uint LockTime, ref uint PasswordChangePeriod, string strIp, ref uint nLogInFailCnt, ref string strSessionID, ref uint nLicenseStatus, ref uint nLicenseFeatureID, ref uint nLicenseCap)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].LogInRequest(strID, strPwd, ref LogInUserUID, ref LogInUserGroupUID, ref LogInSiteUID, ref LockTime, ref PasswordChangePeriod, strIp, ref nLogInFailCnt, ref strSessionID, ref nLicenseStatus, ref nLicenseFeatureID, ref nLicenseCap);
        }


        /// <summary>
        /// With no sessions this returns 0 without contacting anything; otherwise it returns the
        /// keyed session's own logout result.
        /// </summary>
        public int LogOutRequest(Guid nSMKey)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            if (ltWebserviceImpl != null && ltWebserviceImpl.Count > 0)
            {
                return ltWebserviceImpl[nIndex].LogOutRequest();
            }
            return 0;
        }

        /// <summary>
        /// Reads one server record by UID into the caller's model through the keyed session.
        /// </summary>
        public int GET_SERVER(Guid nSMKey, Guid uid, ref WebServiceStubDll.ComponentStubModel component)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GET_SERVER(uid, ref component);
        }

        public int GET_COMPONENT(Guid nSMKey, Guid uid, ref WebServiceStubDll.ComponentStubModel component)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GET_COMPONENT(uid, ref component);
        }

        /// <summary>
        /// Paging values page and page_count are passed through unchanged for the session to apply.
        /// </summary>
        public int GET_COMPONENT_LIST(Guid nSMKey, string component_type, Guid site, Guid usergroup, long page, long page_count, ref WebServiceStubDll.ComponentListStubModel componentList)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GET_COMPONENT_LIST(component_type, site, usergroup, page, page_count, ref componentList);
        }

        /// <summary>
        /// The caller supplies the list to be filled; this overload also passes a server type
        /// filter, while the next one takes none.
        /// </summary>
        public int GET_SERVER_LIST(Guid nSMKey, Int64 serverType, List<WebServiceStubDll.ComponentStubModel> serverList)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GET_SERVER_LIST(serverType, serverList);
        }

        public int GET_SERVER_LIST(Guid nSMKey, List<WebServiceStubDll.ComponentStubModel> serverList)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GET_SERVER_LIST(serverList);
        }

        /// <summary>
        /// The V2 component and channel list calls take the parent UUID as a string rather than a
        /// Guid.
        /// </summary>
        public int GET_COMPONENTV2_LIST(Guid nSMKey, string strServerUuid, List<WebServiceStubDll.ComponentStubModel> componentList)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GET_COMPONENTV2_LIST(strServerUuid, componentList);
        }

        /// <summary>
        /// Looks up components for a list of Guids, filling the caller's list through the keyed
        /// session.
        /// </summary>
        public int GET_COMPONENT_GUID_LIST(Guid nSMKey, List<Guid> componentGuidList, List<WebServiceStubDll.ComponentStubModel> componentList)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GET_COMPONENT_GUID_LIST(componentGuidList, componentList);
        }

        public int GET_CHANNELV2_LIST(Guid nSMKey, string strComponentUuid, List<WebServiceStubDll.ChannelStubModel> channelList)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GET_CHANNELV2_LIST(strComponentUuid, channelList);
        }

        /// <summary>
        /// Fills the caller's list with channel mapping entries from the keyed session.
        /// </summary>
        public int GET_CHANNEL_MAPPING(Guid nSMKey, List<WebServiceStubDll.ChannelMappingStubModel> lstChannelMappingModel)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GET_CHANNEL_MAPPING(lstChannelMappingModel);
        }

        public int GET_ALL_CHANNELS(Guid nSMKey, List<WebServiceStubDll.ChannelStubModel> lstChannelListModel)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GET_ALL_CHANNELS(lstChannelListModel);
        }

        /// <summary>
        /// Looks up channels for a list of Guids, filling the caller's list through the keyed
        /// session.
        /// </summary>
        public int GET_CHANNEL_GUID_LIST(Guid nSMKey, List<Guid> channelGuidList, List<WebServiceStubDll.ChannelStubModel> channelList)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GET_CHANNEL_GUID_LIST(channelGuidList, channelList);
        }

        /// <summary>
        /// Looks up entities for a list of Guids, filling the caller's list through the keyed
        /// session.
        /// </summary>
        public int GET_ENTITY_GUID_LIST(Guid nSMKey, List<Guid> entityGuidList, List<WebServiceStubDll.EntityStubModel> entityList)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GET_ENTITY_GUID_LIST(entityGuidList, entityList);
        }

        /// <summary>
        /// Reads a single channel by ID into the caller's model through the keyed session.
        /// </summary>
        public int GET_CHANNEL(Guid nSMKey, Guid channel_id, ref WebServiceStubDll.ChannelStubModel channel)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GET_CHANNEL(channel_id, ref channel);
        }

        /// <summary>
        /// PUT and PATCH writes for channels, components and servers take no session key and always
        /// use the master session.
        /// </summary>
        public int PUT_CHANNEL(Guid device_id, Guid channel_id, WebServiceStubDll.ChannelStubModel channel)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].PUT_CHANNEL(device_id, channel_id, channel);
        }

        public int PATCH_CHANNEL(Guid device_id, Guid channel_id, WebServiceStubDll.ChannelStubModel channel)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].PATCH_CHANNEL(device_id, channel_id, channel);
        }

        public int PUT_COMPONENT(Guid uid, WebServiceStubDll.ComponentStubModel component)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].PUT_COMPONENT(uid, component);
        }

        public int PATCH_COMPONENT(Guid uid, WebServiceStubDll.ComponentStubModel component)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].PATCH_COMPONENT(uid, component);
        }

        public int PUT_SERVER(Guid uid, WebServiceStubDll.ComponentStubModel component)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].PUT_SERVER(uid, component);
        }

        public int PATCH_SERVER(Guid uid, WebServiceStubDll.ComponentStubModel component)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].PATCH_SERVER(uid, component);
        }

        /// <summary>
        /// Both DDNS models are by reference; the session receives ddns and can return its reply in
        /// response.
        /// </summary>
        public int PUT_COMPONENT_DDNS(Guid uid, string ddns_type, ref WebServiceStubDll.DDNSStubModel ddns, ref WebServiceStubDll.DDNSStubModel response)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].PUT_COMPONENT_DDNS(uid, ddns_type, ref ddns, ref response);
        }

        /// <summary>
        /// Sequence, wall layout and spot lists take their filters (device, type, user group,
        /// depth) as strings and fill the caller's model by reference.
        /// </summary>
        public int GET_SEQUENCE_LIST(Guid nSMKey, string device_id, string sequence_type, string usergroup, string depth, ref WebServiceStubDll.SequenceListStubModel sequenceList)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GET_SEQUENCE_LIST(device_id, sequence_type, usergroup, depth, ref sequenceList);
        }

        public int GET_WALL_LAYOUT_LIST(Guid nSMKey, string device_id, string usergroup_id, string depth, ref WebServiceStubDll.WallLayoutListStubModel layoutList)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GET_WALL_LAYOUT_LIST(device_id, usergroup_id, depth, ref layoutList);
        }

        public int GET_SPOT_LIST(Guid nSMKey, string device_id, string spot_type, string usergroup, string depth, ref WebServiceStubDll.SpotListStubModel spotList)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GET_SPOT_LIST(device_id, spot_type, usergroup, depth, ref spotList);
        }
 
        public int WebServerUpdateLayoutRequest(string strURL, ref string strResponseBuffer, byte[] strContent)
        {
            return 0;
        }

        public void FinishWebRequest(IAsyncResult result)
        {
        }
        public int WebServerSendResourceMonitoringRequest(string strURL, ref string strResponseBuffer, byte[] strContent)
        {
           return 0;
        }

        public int WebServerSMAssignRequest(string strURL, ref string strResponseBuffer, byte[] strContent, bool bUpdate)
        {
             return 0;
        }

        public int WebServerRequest(string strURL, ref string strResponseBuffer, byte[] strContent, bool bUpdate)
        {
            return 0;
        }

        public int WebServerHeartBeatRequest(string strURL, ref string strResponseBuffer)
        {
            return 0;
        }

        public int WebServerSendLogRequest(string strURL, ref string strResponseBuffer, byte[] strContent)
        {
            return 0;
        }

        public int WebServerConfirmLogRequest(string strURL, ref string strResponseBuffer, byte[] strContent)
        {
            return 0;
        }

        public int WebServerStatusRequest(string strURL, ref string strResponseBuffer, bool bDelete)
        {
             return 0;
        }

        public int WebServerRequest(string strURL, ref string strResponseBuffer, bool bDelete)
        {
            return 0;
        }

        public int WebServerRequestFederation(string strURL, ref string strResponseBuffer)
        {
            return 0;
        }

        public int WebServerInitializeRequest(string strURL, ref string strResponseBuffer)
        {
            return 0;
        }

        public int WebServerVMDLogInRequest(string strURL, ref string strResponseBuffer, byte[] strContent, bool bUpdate)
        {
            return 0;
        }

        public int WebServerVMDPreRegRequest(string strURL, ref string strResponseBuffer, byte[] strContent, bool bUpdate)
        {
             return 0;
        }

        public int WebServerLogInRequest(string strURL, ref string strResponseBuffer, byte[] strContent, bool bUpdate, ref uint nLogInFailCnt)
        {
            return 0;
        }

        public int WebServerPwdChangeRequest(string strURL, ref string strResponseBuffer, byte[] strContent, bool bUpdate)
        {
               return 0;
        }

        public int WebServerDeviceLogInRequest(string strURL, ref string strResponseBuffer, byte[] strContent, bool bUpdate)
        {
             return 0;
        }

        /// <summary>
        /// Creating a unit goes through the master session; nUID is by reference so the session can
        /// return the new unit's UID.
        /// </summary>
        public int InsertUnit(BaseObj Obj, ref Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].InsertUnit(Obj, ref nUID);
        }

        /// <summary>
        /// Forwards to the master session's InsertFederatedSite; status is by reference alongside
        /// the new UID.
        /// </summary>
        public int InsertFederationUnit(BaseObj Obj, ref Guid nUID, ref uint status)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].InsertFederatedSite(Obj, ref nUID, ref status);
        }

        /// <summary>
        /// Forwards the approval or rejection to the master session.
        /// </summary>
        public int FederationRequestApprovalRejection(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].FederationRequestApprovalRejection(Obj);
        }

        /// <summary>
        /// Passes the whole list of event configuration objects to the master session in one call.
        /// </summary>
        public int FederationEventConfig(List<BaseObj> Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].FederationEventConfig(Obj);
        }

        /// <summary>
        /// With no sessions this returns at once, before the lookup, without contacting a server.
        /// </summary>
        public string HealthCheckInfo(Guid nSMKey, string HealthCheckType)
        {
            if (ltWebserviceImpl.Count == 0) return "";
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].HealthCheckInfo(HealthCheckType);
        }

        /// <summary>
        /// Reads storage information through the master session.
        /// </summary>
        public string GetRaidStorageInfo()
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].GetRaidStorageInfo();
        }

        /// <summary>
        /// Site, user group and user lists are read through the keyed session, so each server can
        /// be listed separately.
        /// </summary>
        public List<BaseObj> SelectSiteList(Guid nSMKey)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectSiteList();
        }

        public List<BaseObj> SelectUserGroupList(Guid nSMKey)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectUserGroupList();
        }

        public List<BaseObj> SelectUserList(Guid nSMKey, Guid nUserGroupID)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectUserList(nUserGroupID);
        }

        /// <summary>
        /// tID tells the session which unit type to read for the given UID.
        /// </summary>
        public BaseObj SelectUnit(Guid nSMKey, Guid nUID, Type tID)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectUnit(nUID, tID);
        }

        /// <summary>
        /// Event action tables are read through the keyed session, all at once or by UID.
        /// </summary>
        public List<BaseObj> SelectAllEventActionTable(Guid nSMKey)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectAllEventActionTable();
        }

        public List<BaseObj> SelectEventActionTable(Guid nSMKey, Guid nUID)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectEventActionTable(nUID);
        }

        /// <summary>
        /// The three server configuration objects are by reference so the keyed session can fill or
        /// replace them.
        /// </summary>
        public int SelectMgmt(Guid nSMKey, ref CommonLib.Channels.ManagementServer mgmtServer, ref CommonLib.Channels.ClientConfig clientConfig, ref CommonLib.Channels.GISServerInfo gisServerInfo)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectMgmt(ref mgmtServer, ref clientConfig, ref gisServerInfo);
        }

        /// <summary>
        /// Reads one entity by UID into the caller's model through the keyed session.
        /// </summary>
        public int SelectEntity(Guid nSMKey, Guid EntityUID, ref WebServiceStubDll.EntityStubModel entityModel)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectEntity(EntityUID, ref entityModel);
        }

        /// <summary>
        /// The DDNS address and both flags come back through the ref parameters.
        /// </summary>
        public int SelectDDNS(Guid nSMKey, ref string strDDNS, ref bool bDDNS, ref bool bActive)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectDDNS(ref strDDNS, ref bDDNS, ref bActive);
        }

        /// <summary>
        /// Reads every unit of type tID through the keyed session.
        /// </summary>
        public List<BaseObj> SelectUnitList(Guid nSMKey, Type tID)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectUnitList(tID);
        }

        /// <summary>
        /// Reads the device list for the given UID through the keyed session.
        /// </summary>
        public List<BaseObj> SelectDeviceListInfo(Guid nSMKey, Guid nUID)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectDeviceListInfo(nUID);
        }

        /// <summary>
        /// Camera presets are read through the master session, with the parent UID and the camera
        /// UID.
        /// </summary>
        public List<CommonLib.Control.PtzCtrl.ListItem> SelectCameraPreset(Guid nParentUID, Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].SelectCameraPreset(nParentUID, nUID);
        }

        /// <summary>
        /// Updates and deletes of units, media gateways and recorders go through the master
        /// session.
        /// </summary>
        public int UpdateUnit(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateUnit(Obj);
        }

        /// <summary>
        /// ddnsTest is by reference so the master session can return a DDNS test result along with
        /// the update.
        /// </summary>
        public int UpdateManagementServer(CommonLib.Channels.ManagementServer mgmt, CommonLib.Channels.ClientConfig clientConfig, CommonLib.Channels.GISServerInfo gisServer, ref DdnsTest ddnsTest)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateManagementServer(mgmt, clientConfig, gisServer, ref ddnsTest);
        }
        
        public int DeleteEventType(uint nType)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].DeleteEventType(nType);
        }

        public int DeleteUnit(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].DeleteUnit(Obj);
        }

        public int DeleteMediaGateway(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].DeleteMediaGateway(Obj);
        }

        /// <summary>
        /// The whole list of recorders is handed to the master session in one call.
        /// </summary>
        public int DeleteRecorders(List<BaseObj> objList)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].DeleteRecorders(objList);
        }

        /// <summary>
        /// Reads the email list through the master session.
        /// </summary>
        public List<BaseObj> SelectEmailList()
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].SelectEmailList();
        }

        /// <summary>
        /// Forwards to the master session's DeleteFederation, which has a different name from this
        /// method.
        /// </summary>
        public int DeleteFederatedSite(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].DeleteFederation(Obj);
        }
        /// <summary>
        /// Forwards to the master session's DeleteFederatingSite.
        /// </summary>
        public int DeleteFederatingSite(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].DeleteFederatingSite(Obj);
        }
        /// <summary>
        /// Forwards to the master session's ManualSyncFederation.
        /// </summary>
        public int ManualSyncFederatedSite(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].ManualSyncFederation(Obj);
        }

        /// <summary>
        /// Forwards to the master session's UpdateFederationSiteInfo.
        /// </summary>
        public int UpdateFederationSiteInfo(BaseObj Obj)
        {
           return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateFederationSiteInfo(Obj);
        }

        /// <summary>
        /// Each Insert method below returns the master session's code and passes nUID by reference
        /// for the UID that the session assigns.
        /// </summary>
        public int InsertUserGroup(BaseObj Obj, ref Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].InsertUserGroup(Obj, ref nUID);
        }

        public int InsertUser(BaseObj Obj, ref Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].InsertUser(Obj, ref nUID);
        }

        public int InsertFavorite(BaseObj Obj, ref Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].InsertFavorite(Obj, ref nUID);
        }

        public int InsertExternalDevice(BaseObj Obj, ref Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].InsertExternalDevice(Obj, ref nUID);
        }

        public int InsertExternalCamera(BaseObj Obj, ref Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].InsertExternalCamera(Obj, ref nUID);
        }

        public int InsertExternalAlarmIn(BaseObj Obj, ref Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].InsertExternalAlarmIn(Obj, ref nUID);
        }

        public int InsertExternalAlarmOut(BaseObj Obj, ref Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].InsertExternalAlarmOut(Obj, ref nUID);
        }

        public int InsertLayout(BaseObj Obj, ref Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].InsertLayout(Obj, ref nUID);
        }

        public int InsertEmail(BaseObj Obj, ref Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].InsertEmail(Obj, ref nUID);
        }

        public int InsertSite(BaseObj Obj, ref Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].InsertSite(Obj, ref nUID);
        }

        public int InsertMediaGateway(BaseObj Obj, ref Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].InsertMediaGateway(Obj, ref nUID);
        }

        public int InsertEventActionTable(BaseObj Obj, ref Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].InsertEventActionTable(Obj, ref nUID);
        }

        /// <summary>
        /// Each Update method below hands the object to the master session and returns its code
        /// unchanged.
        /// </summary>
        public int UpdateMgmt(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateMgmt(Obj);
        }

        public int UpdateUserGroup(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateUserGroup(Obj);
        }

        /// <summary>
        /// operation selects what the session does with the listed GUIDs for the given site; the
        /// user group method below works the same way.
        /// </summary>
        public int UpdateSiteAssignTable(Guid siteGuid, List<string> guidList, CommonLib.Control.SiteTableInfo.OPERATION operation)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateSiteAssignTable(siteGuid, guidList, operation);
        }

        public int UpdateUserGroupAssignTable(Guid userGroupGuid, List<string> guidList, CommonLib.Control.SiteTableInfo.OPERATION operation)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateUserGroupAssignTable(userGroupGuid, guidList, operation);
        }

        /// <summary>
        /// The mapping is passed as a string-to-string dictionary for the session to store.
        /// </summary>
        public int UpdateLayoutAssignTable(Guid userGroupGuid, Dictionary<string, string> userGroupMapping)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateLayoutAssignTable(userGroupGuid, userGroupMapping);
        }

        /// <summary>
        /// Removes the listed layout entries from the given user group's assignments through the
        /// master session.
        /// </summary>
        public int DeleteLayoutAssignTable(Guid userGroupGuid, List<string> layoutList)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].DeleteLayoutAssignTable(userGroupGuid, layoutList);
        }

        public int UpdateUser(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateUser(Obj);
        }

        /// <summary>
        /// Takes a PtzCtrl object rather than a BaseObj, unlike the neighbouring update methods.
        /// </summary>
        public int UpdateCameraPreset(PtzCtrl Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateCameraPreset(Obj);
        }

        public int UpdateFavorite(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateFavorite(Obj);
        }

        public int UpdateLayout(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateLayout(Obj);
        }

        public int UpdateEmail(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateEmail(Obj);
        }

        public int UpdateSite(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateSite(Obj);
        }

        /// <summary>
        /// Updates a media gateway's DDNS name, address, port and DDNS flag through the master
        /// session.
        /// </summary>
        public int UpdateMediaGatewayDDNS(Guid nUID, string strDDNS, string ip, uint nPort, bool bDDns)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateMediaGatewayDDNS(nUID, strDDNS, ip, nPort, bDDns);
        }

        public int UpdateEventActionTable(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateEventActionTable(Obj);
        }

        /// <summary>
        /// logQuery is by reference, so the keyed session can fill in its results.
        /// </summary>
        public int LogQueryExecute(Guid nSMKey, ref LogQuery logQuery)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].LogQueryExecute(ref logQuery);
        }

        /// <summary>
        /// Reads the event actions for a log entry through the keyed session.
        /// </summary>
        public List<BaseObj> GetEventAction(Guid nSMKey, Log logInfo)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GetEventAction(logInfo);
        }

        /// <summary>
        /// PTZ authority is taken and released through the keyed session for the camera UID.
        /// </summary>
        public int GetPTZAuthority(Guid nSMKey, Guid nUID)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GetPTZAuthority(nUID);
        }

        public int ReleasePTZAuthority(Guid nSMKey, Guid nUID)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].ReleasePTZAuthority(nUID);
        }

        /// <summary>
        /// Returns -1 when no session exists, unlike LogOutRequest, which returns 0 in that case.
        /// </summary>
        public int HeartBeat(Guid nSMKey, string strLogInID, string strLogInPwd, string strClientIP, bool bRecover)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            if (ltWebserviceImpl != null && ltWebserviceImpl.Count > 0)
            {
                return ltWebserviceImpl[nIndex].HeartBeat(strLogInID, strLogInPwd, strClientIP, bRecover);
            }
            return -1;
        }

        /// <summary>
        /// Sends an on or off command for the given UID through the master session.
        /// </summary>
        public int LightControl(bool bOn, Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].LightControl(bOn, nUID);
        }

        /// <summary>
        /// The ID, old password, new password and confirmation are passed as given.
        /// </summary>
        public int PasswordChange(string strID, string strOldPwd, string strNewPwd, string strConfirmPassword)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].PasswordChange(strID, strOldPwd, strNewPwd, strConfirmPassword);
        }

        /// <summary>
        /// Camera and confirm type lists are filled into the caller's object by reference through
        /// the master session.
        /// </summary>
        public void GetCameraTypeList(ref CameraType CameraTypeInfo)
        {
            ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].GetCameraTypeList(ref CameraTypeInfo);
        }

        /// <summary>
        /// The federation site list is keyed, while the request and event lists below use the
        /// master session.
        /// </summary>
        public List<BaseObj> GetFederationSiteList(Guid nSMKey)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GetFederationSiteList();
        }

        public List<BaseObj> GetFederationRequestList(BaseObj unit)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].GetFederationRequestList(unit);
        }

        public List<BaseObj> GetFederationEventList(BaseObj unit)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].GetFederationEventList(unit);
        }

        public void GetConfirmTypeList(ref CommonLib.Control.ConfirmType ConfirmTypeInfo)
        {
            ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].GetConfirmTypeList(ref ConfirmTypeInfo);
        }

        /// <summary>
        /// Email and DDNS tests run through the master session, and its result code is returned
        /// unchanged.
        /// </summary>
        public int EmailTest(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].EmailTest(Obj);
        }

        public int DdnsTest(CommonLib.CHANNEL_TYPE nUnitType, Guid nUID, string strAddress, uint nPort, string strDdnsID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].DdnsTest(nUnitType, nUID, strAddress, nPort, strDdnsID);
        }

        /// <summary>
        /// Reads the favorites for a UID through the keyed session.
        /// </summary>
        public List<BaseObj> SelectFavoriteList(Guid nSMKey, Guid nUID)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectFavoriteList(nUID);
        }

        /// <summary>
        /// Passes Guid.Empty as the UID, which is what separates this call from SelectLayoutList
        /// with a caller-given UID.
        /// </summary>
        public List<BaseObj> SelectDomainLayoutList(Guid nSMKey)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectLayoutList(System.Guid.Empty);
        }

        public List<BaseObj> SelectLayoutList(Guid nSMKey, Guid nUID)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectLayoutList(nUID);
        }

        /// <summary>
        /// Reads a single layout under a parent through the keyed session.
        /// </summary>
        public List<BaseObj> SelectLayout(Guid nSMKey, Guid nParentUID, Guid nLayOutUID)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectLayout(nParentUID, nLayOutUID);
        }

        /// <summary>
        /// Returns nothing; any result is left in layoutInfo or in the session itself.
        /// </summary>
        public void SelectMapInfo(Guid nSMKey, CommonLib.BaseObj layoutInfo, bool bInitLoading)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            ltWebserviceImpl[nIndex].SelectMapInfo(layoutInfo, bInitLoading);
        }

        /// <summary>
        /// CMS and user log entries go to the master session with every field passed through
        /// unchanged.
        /// </summary>
        public int SendCMSLog(ulong log_type, ulong sourceType, Guid uid, Guid device_uid, string class_name, string user_id, string keyword, string description, string local_time, ulong log_status, ulong res_code)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].SendCMSLog(log_type, sourceType, uid, device_uid, class_name, user_id, keyword, description, local_time, log_status, res_code);
        }

        public int SendUserLog(ulong log_type, ulong sourceType, Guid uid, Guid device_uid, string class_name, string user_id, string keyword, string description, string local_time, ulong log_status, ulong res_code)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].SendUserLog(log_type, sourceType, uid, device_uid, class_name, user_id, keyword, description, local_time, log_status, res_code);
        }

        /// <summary>
        /// nConfirmTime is by reference so the keyed session can return the confirmation time.
        /// </summary>
        public int SendConfirmLog(Guid nSMKey, Log logInfo, ref ulong nConfirmTime)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SendConfirmLog(logInfo, ref nConfirmTime);
        }

        /// <summary>
        /// Sends a log entry to the master session.
        /// </summary>
        public int SendTransferLog(Log logInfo)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].SendTransferLog(logInfo);
        }

        /// <summary>
        /// The only master-session call that is guarded: it returns -1 when there are no sessions
        /// or when the session call throws, and the exception message is written to the sync log.
        /// </summary>
        public int SendResourceMonitoringInfo(string strResourceMonitoringInfo)
        {
            try
            {
                // Checks for an empty list before indexing, so no sessions means -1 instead of an
                // ArgumentOutOfRangeException reaching the caller.
                if (ltWebserviceImpl != null && ltWebserviceImpl.Count > 0)
                {
                    return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].SendResourceMonitoringInfo(strResourceMonitoringInfo);
                }
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(MASTER_LOG_TYPE.SYNC_LOG, this, "[EXCEPTION] SendResourceMonitoringInfo : " + ex.Message, SUB_LOG_TYPE.SYNC_LOG_TYPE);
            }
            return -1;
        }

        /// <summary>
        /// Preset groups are read and written through the master session by UUID.
        /// </summary>
        public PresetGroupCtrl SelectPresetGroup(Guid Uuid)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].SelectPresetGroup(Uuid);
        }

        public int UpdatePresetGroup(PresetGroupCtrl obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdatePresetGroup(obj);
        }

        /// <summary>
        /// Decoder and monitor pre-registration and server-component mapping go through the master
        /// session.
        /// </summary>
        public int PreRegisterDecoder(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].PreRegisterDecoder(Obj);
        }

        public int PreRegisterDecoderMonitor(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].PreRegisterDecoderMonitor(Obj);
        }

        public int ServerComponentMapping(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].ServerComponentMapping(Obj);
        }

        /// <summary>
        /// Sets authorization credentials on the master session only.
        /// </summary>
        public void SetAuthorizationKeyInfo(string strUserName, string strPassword)
        {
            ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].SetAuthorizationKeyInfo(strUserName, strPassword);
        }

        /// <summary>
        /// Delegates header creation for the given request and URL to the master session.
        /// </summary>
        public void AddAuthorizationHeader(HttpWebRequest request, string strURL)
        {
            ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].AddAuthorizationHeader(request, strURL);
        }

        /// <summary>
        /// userGroupMapping is by reference so the keyed session can supply or fill the dictionary.
        /// </summary>
        public int SelectLayoutAssignTable(Guid nSMKey, Guid nUID, ref Dictionary<string, string> userGroupMapping)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectLayoutAssignTable(nUID, ref userGroupMapping);
        }

        /// <summary>
        /// Forwards the unit assignment update to the master session.
        /// </summary>
        public int UpdateUnitAssignInfo(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateUnitAssignInfo(Obj);
        }

        /// <summary>
        /// Ordering is read through the keyed session for a site and written through the master
        /// session.
        /// </summary>
        public List<CommonLib.Site.Ordering> SelectOrdering(Guid nSMKey, Guid nSiteUID)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectOrdering(nSiteUID);
        }

        public int UpdateOrdering(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateOrdering(Obj);
        }

        /// <summary>
        /// Forwards to the master session's InsertSchedule.
        /// </summary>
        public int InsertSchedule(BaseObj Obj, ref Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].InsertSchedule(Obj, ref nUID);
        }

        /// <summary>
        /// Reads the schedules for a UID through the keyed session.
        /// </summary>
        public List<BaseObj> SelectScheduleList(Guid nSMKey, Guid nUID)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectScheduleList(nUID);
        }

        /// <summary>
        /// Reads LDAP settings through the keyed session.
        /// </summary>
        public List<BaseObj> SelectLDAP(Guid nSMKey)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectLDAP();
        }

        /// <summary>
        /// Returns the assignment info that the keyed session produces from the given object.
        /// </summary>
        public CommonLib.Control.PanoramaAssignInfo SelectPanoramaCameraAssignInfo(Guid nSMKey, CommonLib.Control.PanoramaAssignInfo Obj)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectPanoramaCameraAssignInfo(Obj);
        }

        /// <summary>
        /// bDelete is passed through so the master session decides between updating and removing
        /// the assignment.
        /// </summary>
        public int UpdatePanoramaCameraAssignInfo(CommonLib.Control.PanoramaAssignInfo Obj, bool bDelete)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdatePanoramaCameraAssignInfo(Obj, bDelete);
        }

        /// <summary>
        /// bExternal is passed through with the UID list to the keyed session.
        /// </summary>
        public List<CommonLib.BaseObj> SelectDeviceListByUID(Guid nSMKey, List<Guid> ltUID, bool bExternal)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectDeviceListByUID(ltUID, bExternal);
        }

        //Schedule
        public int InsertRecordSchedule(BaseObj Obj, ref Guid nUID)
        {
            // Record schedules are inserted and updated through the master session but listed
            // through the keyed session.
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].InsertRecordSchedule(Obj, ref nUID);
        }

        public List<BaseObj> SelectRecordScheduleList(Guid nSMKey)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectRecordScheduleList();
        }

        public int UpdateRecordSchedule(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateRecordSchedule(Obj);
        }

        /// <summary>
        /// Announcements use the keyed session for reads and for writes, unlike most other writes
        /// in this class.
        /// </summary>
        public List<CommonLib.Control.AnnouncementInfo> SelectAnnouncementList(Guid nSMKey, uint nQueryType, string strQueryKeyword)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectAnnouncementList(nQueryType, strQueryKeyword);
        }

        public int InsertAnnouncement(Guid nSMKey, CommonLib.Control.AnnouncementInfo obj)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].InsertAnnouncement( obj);
        }

        public int UpdateAnnouncement(Guid nSMKey, CommonLib.Control.AnnouncementInfo obj)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].UpdateAnnouncement(obj);
        }

        public int DeleteAnnouncement(Guid nSMKey, CommonLib.Control.AnnouncementInfo obj)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].DeleteAnnouncement(obj);
        }

        /// <summary>
        /// Obj is by reference so the master session can update the event info it inserts.
        /// </summary>
        public int InsertEventType(ref CommonLib.Control.EventInfo Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].InsertEventType(ref Obj);
        }

        /// <summary>
        /// Event types are read through the keyed session, as a full list or by log UID.
        /// </summary>
        public List<EventInfo> SelectEventTypeList(Guid nSMKey)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectEventTypeList();
        }

        public List<EventInfo> SelectEventType(Guid nSMKey, uint nLogUID)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].SelectEventType(nLogUID);
        }

        /// <summary>
        /// Event type and event table updates go through the master session.
        /// </summary>
        public int UpdateEventType(CommonLib.Control.EventInfo Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateEventType(Obj);
        }

        public int UpdateEventTable(EventTable Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateEventTable(Obj);
        }
        
        /// <summary>
        /// The byte array and nUID go to the master session as given; nUID is by reference so a UID
        /// can come back.
        /// </summary>
        public int CheckRegistration(ref System.Guid nUID, byte[] btOID) 
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].CheckRegistration(ref nUID, btOID);
        } 

        /// <summary>
        /// VMC layout queries use the master session.
        /// </summary>
        public List<BaseObj> SelectLayoutListForVMC()
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].SelectLayoutListForVMC();
        }

        public bool IsLayoutForVMC(Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].IsLayoutForVMC(nUID);
        }

        /// <summary>
        /// License reads and updates go through the master session.
        /// </summary>
        public List<CommonLib.Control.License> SelectLicense()
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].SelectLicense();
        }

        public int UpdateLicense(CommonLib.Control.License licenseInfo)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateLicense(licenseInfo);
        }

        /// <summary>
        /// Forwards the media gateway change request to the master session.
        /// </summary>
        public int ChangeMediagateway(ChangeMediagatewayInfo changeMediagatewayInfo)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].ChangeMediagateway(changeMediagatewayInfo);
        }
        /// <summary>
        /// Mask updates go through the master session, while GetCameraMask reads through a keyed
        /// one.
        /// </summary>
        public int UpdateCameraMask(CommonLib.Control.CameraMask cameraMaskInfo)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateCameraMask(cameraMaskInfo);
        }
        /// <summary>
        /// Returns -1 when there is no connection or when the lookup or request throws; the
        /// exception is logged.
        /// </summary>
        public int GetCameraMask(Guid nSMKey, ref CameraMask cameraMaskInfo)
        {
            try
                {
                // The lookup runs only after this check and inside the try, so an empty list
                // returns -1 instead of reaching the indexer.
                if (ltWebserviceImpl != null && ltWebserviceImpl.Count > 0)
                {
                    int nIndex = GetWebSessionIndex(nSMKey);
                    return ltWebserviceImpl[nIndex].GetCameraMask(ref cameraMaskInfo);
                }
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString((int)Log_Const.LOG_INFORMATION, this, "[EXCEPTION] GetCameraMask : " + ex.Message, SUB_LOG_TYPE.LOG_TYPE_NETWORK);
            }
            return -1;
        }

        /// <summary>
        /// Starts an LDAP sync through the master session.
        /// </summary>
        public int DoManualSyncLDAP(CommonLib.BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].DoManualSyncLDAP(Obj);
        }

        /// <summary>
        /// Forwards the login info to the master session and returns its result.
        /// </summary>
        public int GetApproval(CommonLib.Control.LogInInfo logInInfo)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].GetApproval(logInInfo);
        }

        /// <summary>
        /// Decoder lists are keyed, while the wall, spot and sequence lists below use the master
        /// session.
        /// </summary>
        public List<CommonLib.BaseObj> GetSVMDecoderList(Guid nSMKey, string strType, Guid nUID)
        {
            int nIndex = GetWebSessionIndex(nSMKey);
            return ltWebserviceImpl[nIndex].GetSVMDecoderList(strType, nUID);
        }

        public List<CommonLib.BaseObj> GetWallList(string strType, Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].GetWallList(strType, nUID);
        }

        public List<CommonLib.BaseObj> GetWallLayoutList(string strType, Guid nParentUID, Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].GetWallLayoutList(strType, nParentUID, nUID);
        }

        public List<CommonLib.BaseObj> GetWallLayoutSeqList(string strType, Guid nParentUID, Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].GetWallLayoutSeqList(strType, nParentUID, nUID);
        }

        public List<CommonLib.BaseObj> GetMonitorSpotList(string strType, Guid nParentUID, Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].GetMonitorSpotList(strType, nParentUID, nUID);
        }

        public List<CommonLib.BaseObj> GetWallSpotList(string strType, Guid nParentUID, Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].GetWallSpotList(strType, nParentUID, nUID);
        }

        public List<CommonLib.BaseObj> GetTileSpotList(string strType, Guid nParentUID, Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].GetTileSpotList(strType, nParentUID, nUID);
        }

        public List<CommonLib.BaseObj> GetMonitorSeqList(string strType, Guid nParentUID, Guid nUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].GetMonitorSeqList(strType, nParentUID, nUID);
        }

        /// <summary>
        /// strType is forwarded with the object to the master session.
        /// </summary>
        public int UpdateSVMDecoder(string strType, BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].UpdateSVMDecoder(strType, Obj);
        }

        /// <summary>
        /// nUserGroupUID is by reference so the session can return the device's user group.
        /// </summary>
        public int DeviceLogin(BaseObj Obj, ref Guid nUserGroupUID)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].DeviceLogin(Obj, ref nUserGroupUID);
        }

        /// <summary>
        /// Forwards the device logout to the master session.
        /// </summary>
        public int DeviceLogout(BaseObj Obj)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].DeviceLogout(Obj);
        }

        /// <summary>
        /// The stub connection details are passed to the master session as strings, with the port
        /// included.
        /// </summary>
        public void SetVMDWebServiceStubInfo(string strAddress, string strPort, string strID, string strPassword, string strSession)
        {
            ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].SetVMDWebServiceStubInfo(strAddress, strPort, strID, strPassword, strSession);
        }

        /// <summary>
        /// Site and user group assignment lists come back through the ref list from the master
        /// session.
        /// </summary>
        public int SelectSiteAssignInfo(Guid siteGuid, ref List<WebServiceStubDll.AssignStubModel> list)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].SelectSiteAssignInfo(siteGuid, ref list);
        }

        public int SelectUserGroupAssignInfo(Guid userGroupGuid, ref List<WebServiceStubDll.AssignStubModel> list)
        {
            return ltWebserviceImpl[CommonLib.DEF_VALUE.LOGIN_MASTER_SESSION].SelectUserGroupAssignInfo(userGroupGuid, ref list);
        }
    }
}
