/*
 * Each method here builds a route, turns its objects into JSON through ObjConverter, and sends it
 * with the request helpers at the end: Url, SendJson, GetJson and DeleteRoute, which call
 * WebServerRequest and its sibling methods. v2 component and channel calls go through
 * m_WebServiceStub, whose ADDRESS, PORT and SESSION the setters keep in step with this object's
 * own fields. SetWebServerInfo must come before any request, and a successful SessionRequest must
 * come before calls that need a session. AddAuthorizationHeader then puts the session and Basic
 * key on each request. Channel and entity lookups are built by reading every component and then
 * each component's channels, so they cost one request per component.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using CommonLib;
using CommonLib.Control;
using CommonLib.Channels;
using LogLib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebServiceStubDll;

namespace DllDataMan
{
    /// <summary>
    /// The connection to one management server: its address, session and credentials, and the
    /// calls WebServiceManager forwards to it. Domain records (sites, user groups, users, layouts,
    /// e-mail, schedules...) live under /V1/Domain/{type name}/{uid} as the object's own JSON;
    /// components and channels under /v2/components (WebServiceStubDll.WebServiceStub).
    /// Write calls return 0 on success and ERR_ADAPTOR_NETWORK_ERROR on failure; the v2 pass
    /// throughs return the HTTP status (200 on success), but GET_COMPONENT_LIST (RET_OK).
    /// </summary>
    public partial class WebServiceImplementation
    {
        /// <summary>
        /// v2 client. SetWebServerInfo, SetWebServerSSLInfo and SetSessionInfo write its ADDRESS,
        /// PORT and SESSION; nothing else does.
        /// </summary>
        public WebServiceStub m_WebServiceStub;
        /// <summary>
        /// Host part of every URL. Url joins scheme, host, port and route, so it must be set before
        /// the first request.
        /// </summary>
        public string m_WebServerURL = "";
        public int m_nV1Port;
        public string m_strHttp = "http://";
        /// <summary>
        /// The session pair SessionRequest sets; only m_strSessionVal goes out, in the "Session"
        /// header.
        /// </summary>
        public string m_strSessionName = "";
        public string m_strSessionVal = "";
        /// <summary>
        /// Basic authorization parts. SessionRequest sets them to the login id and password;
        /// Release does not clear them.
        /// </summary>
        public string m_strAuthorizationUserName = "";
        public string m_strAuthorizationUserPassword = "";

        /// <summary>
        /// Key of this management server. It is sent as the server in ServerComponentMapping, and
        /// SelectLayoutList treats it like Guid.Empty (every layout).
        /// </summary>
        private Guid m_nSMKey;
        /// <summary>
        /// Progress callback, read only through CallBack, which tolerates null.
        /// </summary>
        private Dele_WebServCallBack m_fnCallBack;
        /// <summary>
        /// Only stored here and cleared by Release.
        /// </summary>
        private MQManager m_MQManager;
        private Guid m_nLogInUserGroupUID;
        /// <summary>
        /// The logged-in user's uid, sent by GetPTZAuthority as the owner of a PTZ control.
        /// </summary>
        private Guid m_nLogInUserUID;
        private string m_strLogInID = "";
        private string m_strLogInPwd = "";

        public WebServiceImplementation(Guid nSMKey)
        {
            // The stub starts with no address; SetWebServerInfo has to run before any v2 call.
            m_nSMKey = nSMKey;
            m_WebServiceStub = new WebServiceStub();
        }

        #region Connection & session

        public void Release()
        {
            // Only the session and the references are cleared. Address, port, scheme and
            // authorization key stay, so the object can log in again without being set up anew.
            m_strSessionVal = "";
            m_strSessionName = "";
            m_WebServiceStub.SESSION = "";
            m_fnCallBack = null;
            m_MQManager = null;
        }

        /// <summary>
        /// Keeps the callback that reports export (FuncNo 0) and import (FuncNo 1) progress.
        /// </summary>
        public void SetCallBackFunc(Dele_WebServCallBack d)
        {
            m_fnCallBack = d;
        }

        public void SetActiveMQMan(MQManager stwMan)
        {
            m_MQManager = stwMan;
        }

        public void SetSessionInfo(string strName, string strSessionID)
        {
            // Null becomes "". The stub gets the same value, so v1 headers and v2 calls always
            // carry one session.
            m_strSessionName = strName ?? "";
            m_strSessionVal = strSessionID ?? "";
            m_WebServiceStub.SESSION = m_strSessionVal;
        }

        public void SetAuthorizationKeyInfo(string strUserName, string strPassword)
        {
            m_strAuthorizationUserName = strUserName ?? "";
            m_strAuthorizationUserPassword = strPassword ?? "";
        }

        public void SetLogInInfo(Guid nUserGroupUID, Guid nUserUID, string strUserName, string strPassword)
        {
            m_nLogInUserGroupUID = nUserGroupUID;
            m_nLogInUserUID = nUserUID;
            m_strLogInID = strUserName ?? "";
            m_strLogInPwd = strPassword ?? "";
        }

        public void SetWebServerInfo(string URL, int nPort)
        {
            m_WebServerURL = URL ?? "";
            m_nV1Port = nPort;
            // The stub address depends on the scheme, so it is recomputed here and in
            // SetWebServerSSLInfo; the two setters can be called in either order.
            m_WebServiceStub.ADDRESS = StubAddress();
            // The stub takes the port as a string.
            m_WebServiceStub.PORT = nPort.ToString();
        }

        /// <summary>
        /// Option 1 switches the connection to https; any other value to plain http.
        /// </summary>
        public void SetWebServerSSLInfo(UInt32 nSSLOption)
        {
            // Only 1 selects https: 0, 2 or any other value gives http.
            m_strHttp = (nSSLOption == 1) ? "https://" : "http://";
            // Recomputed so the stub follows the scheme change.
            m_WebServiceStub.ADDRESS = StubAddress();
        }

        public string GetSessionID()
        {
            return m_strSessionVal;
        }

        public string GetSessionName()
        {
            return m_strSessionName;
        }

        /// <summary>
        /// Sends the session in the "Session" header, and the authorization key (user name and
        /// password, or a device's OID) as Basic authorization when one is set.
        /// </summary>
        public void AddAuthorizationHeader(HttpWebRequest request, string strURL)
        {
            // An empty session sends no header at all, for example before login.
            if (string.IsNullOrEmpty(m_strSessionVal) == false)
                request.Headers["Session"] = m_strSessionVal;

            // The header is sent when either part is set. User "admin" with empty password encodes
            // "admin:". The key is UTF-8 before base64.
            if (string.IsNullOrEmpty(m_strAuthorizationUserName) == false || string.IsNullOrEmpty(m_strAuthorizationUserPassword) == false)
            {
                string strKey = m_strAuthorizationUserName + ":" + m_strAuthorizationUserPassword;
                request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(strKey));
            }
        }

        /// <summary>
        /// 0 when the server accepts a connection on the port, NW_SVC_NOT_INITIALIZED otherwise.
        /// </summary>
        public Int32 IsAliveServer(string strIp, int nPort)
        {
            // TcpAlive waits at most 3 s, so a dead address makes this call take about that long.
            if (TcpAlive(strIp, nPort))
                return 0;
            return (int)RES_CODE.NW_SVC_NOT_INITIALIZED;
        }

        /// <summary>
        /// 0 when the plain port answers (nSSLPort is left as it is). A server that does not answer
        /// gives CODE_C_MM_UNKNOWN_PROTOCOL, which the callers treat as "leave the transport as it is".
        /// </summary>
        public Int32 IsAliveServer_withSSL(string strIp, int nPort, ref int nSSLPort)
        {
            // Only the plain port is probed; nSSLPort is never read or written.
            if (TcpAlive(strIp, nPort))
                return 0;
            return (int)RESPONSE_CODE.CODE_C_MM_UNKNOWN_PROTOCOL;
        }

        /// <summary>
        /// Opens a session: POST /v2/sessions through WebServerLogInRequest. Returns 0 and fills the
        /// refs from the answer; the HTTP status on a refusal (the lock statuses also fill LockTime
        /// and nLogInFailCnt); 1091 when the server does not answer.
        /// </summary>
        public int LogInRequest(string strID, string strPwd, ref string LogInUserUID, ref string LogInUserGroupUID, ref string LogInSiteUID, ref uint LockTime, ref uint PasswordChangePeriod, string strIp, ref uint nLogInFailCnt, ref string strSessionID, ref uint nLicenseStatus, ref uint nLicenseFeatureID, ref uint nLicenseCap)
        {
            // bForce false asks the server not to end another session of the same account.
            return SessionRequest(false, strID, strPwd, ref LogInUserUID, ref LogInUserGroupUID, ref LogInSiteUID, ref LockTime, ref PasswordChangePeriod, strIp, ref nLogInFailCnt, ref strSessionID, ref nLicenseStatus, ref nLicenseFeatureID, ref nLicenseCap);
        }

        /// <summary>
        /// As LogInRequest, but asks the server to end the account's other session.
        /// </summary>
        public int ForceLogInRequest(string strID, string strPwd, ref string LogInUserUID, ref string LogInUserGroupUID, ref string LogInSiteUID, ref uint LockTime, ref uint PasswordChangePeriod, string strIp, ref uint nLogInFailCnt, ref string strSessionID, ref uint nLicenseStatus, ref uint nLicenseFeatureID, ref uint nLicenseCap)
        {
            return SessionRequest(true, strID, strPwd, ref LogInUserUID, ref LogInUserGroupUID, ref LogInSiteUID, ref LockTime, ref PasswordChangePeriod, strIp, ref nLogInFailCnt, ref strSessionID, ref nLicenseStatus, ref nLicenseFeatureID, ref nLicenseCap);
        }

        /// <summary>
        /// Ends the session (DELETE /v2/sessions). The session is dropped locally either way.
        /// </summary>
        public int LogOutRequest()
        {
            // Without a session nothing is sent and the result is success.
            if (string.IsNullOrEmpty(m_strSessionVal))
                return 0;

            // true is passed to the stub's DELETE along with the sessions route.
            HTTP_STATUS_CODE nRes = m_WebServiceStub.DELETE(Url("/v2/sessions"), true);
            // The session is cleared before the result is checked, so a failed DELETE still leaves
            // this object logged out.
            SetSessionInfo("", "");
            if (nRes == HTTP_STATUS_CODE.OK)
                return AdaptorErrors.ERR_ADAPTOR_SUCCESS;
            return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
        }

        /// <summary>
        /// PUT /v2/sessions/heartbeat. 0 when the session is alive; 1091 when the server does not
        /// answer; otherwise the HTTP status (516: the session was ended on the server). With
        /// bRecover, a session the server no longer knows is opened again with the given account.
        /// </summary>
        public int HeartBeat(string strLogInID, string strLogInPwd, string strClientIP, bool bRecover)
        {
            Dictionary<string, object> body = new Dictionary<string, object>();
            // The current session, id and client address go in the body. The password is not sent
            // with a heartbeat.
            body["session"] = m_strSessionVal;
            body["id"] = strLogInID;
            body["client_address"] = strClientIP;

            string strRes = null;
            uint nFailCnt = 0;
            // true makes this a PUT. The fail count is not needed for a heartbeat, so a local
            // dummy receives it.
            int nRes = WebServerLogInRequest(Url("/v2/sessions/heartbeat"), ref strRes, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)), true, ref nFailCnt);
            if (nRes == (int)RES_CODE.SUCCESS)
                return 0;

            // Recovery is skipped when the server did not answer (1091), when it ended the session
            // itself (516), and when no id is known. A recovered login gets a fresh session
            // through SessionRequest and returns 0.
            if (bRecover && nRes != 1091 && nRes != 516 && string.IsNullOrEmpty(strLogInID) == false)
            {
                string strUser = "", strGroup = "", strSite = "", strSession = "";
                uint nLock = 0, nPeriod = 0, nCnt = 0, nStatus = 0, nFeature = 0, nCap = 0;
                if (LogInRequest(strLogInID, strLogInPwd, ref strUser, ref strGroup, ref strSite, ref nLock, ref nPeriod, strClientIP, ref nCnt, ref strSession, ref nStatus, ref nFeature, ref nCap) == 0)
                    return 0;
            }
            // A failed recovery returns the heartbeat's own code, not the login's.
            return nRes;
        }

        /// <summary>
        /// Changes a password: PUT /V1/Password through WebServerPwdChangeRequest
        /// (which also drops the session). 0 on success, NW_SVC_NOT_INITIALIZED otherwise.
        /// </summary>
        public int PasswordChange(string strID, string strOldPwd, string strNewPwd, string strConfirmPassword)
        {
            // Field names are those the password route expects; the confirm password is sent as
            // given, not compared here.
            Dictionary<string, string> body = new Dictionary<string, string>();
            body["id"] = strID;
            body["old_password"] = strOldPwd;
            body["new_password"] = strNewPwd;
            body["confirm_password"] = strConfirmPassword;

            string strRes = "";
            // The session is dropped inside WebServerPwdChangeRequest, so callers must log in
            // again after a change.
            return WebServerPwdChangeRequest(Url("/V1/Password"), ref strRes, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)), true);
        }

        #endregion

        #region Components, channels & entities (v2)

        public int GET_SERVER(Guid uid, ref ComponentStubModel component)
        {
            // Servers are components too, so this is the same lookup.
            return GET_COMPONENT(uid, ref component);
        }

        public int GET_COMPONENT(Guid uid, ref ComponentStubModel component)
        {
            ComponentStubModel stub;
            // GET /v2/components/{uid} through the stub.
            HTTP_STATUS_CODE nRes = m_WebServiceStub.GET_COMPONENT(uid, out stub);
            // component is changed only on 200 with a body. Any other status leaves the caller's
            // value as it was.
            if (nRes == HTTP_STATUS_CODE.OK && stub != null)
                component = stub;
            return (int)nRes;
        }

        /// <summary>
        /// component_type "mediagateway" or "ts" selects that kind; site and usergroup, when not
        /// empty, keep the components under that parent. page/page_count 0 means all. Unlike the
        /// other v2 calls it answers RETURN_TYPE.RET_OK on success, as both its callers test.
        /// </summary>
        public int GET_COMPONENT_LIST(string component_type, Guid site, Guid usergroup, long page, long page_count, ref ComponentListStubModel componentList)
        {
            List<ComponentStubModel> lstAll;
            // Filtering and paging are done here on the full component list, not by the server.
            int nRes = GetAllComponents(out lstAll);
            if (componentList == null)
                componentList = new ComponentListStubModel();
            // The list is reset before the status check, so a failed read leaves an empty list,
            // not the caller's old one.
            componentList.ComponentList = new List<ComponentStubModel>();
            if (nRes != (int)HTTP_STATUS_CODE.OK)
                return nRes;

            // -1 means no type filter, used for any component_type other than the two known
            // strings.
            long nType = -1;
            if (component_type == "mediagateway")
                nType = (long)CHANNEL_TYPE.MEDIA_GATEWAY;
            else if (component_type == "ts")
                nType = (long)CHANNEL_TYPE.TRANSACTION_SERVER;

            foreach (ComponentStubModel stub in lstAll)
            {
                if (nType != -1 && stub.type != nType)
                    continue;
                // site and usergroup are both compared with parentGuid. With both set, a component
                // passes only when its parentGuid equals both.
                if (site != Guid.Empty && IsGuid(stub.parentGuid, site) == false)
                    continue;
                if (usergroup != Guid.Empty && IsGuid(stub.parentGuid, usergroup) == false)
                    continue;
                componentList.ComponentList.Add(stub);
            }

            // Paging is one-based. With 25 matches and page_count 10: page 2 keeps items 10–19,
            // page 3 keeps 20–24, page 4 is empty.
            if (page > 0 && page_count > 0)
            {
                // The product is cast to int, so page × page_count must stay within int range.
                int nSkip = (int)((page - 1) * page_count);
                if (nSkip >= componentList.ComponentList.Count)
                    componentList.ComponentList.Clear();
                else
                    componentList.ComponentList = componentList.ComponentList.GetRange(nSkip, (int)Math.Min(page_count, componentList.ComponentList.Count - nSkip));
            }
            // Failures return the HTTP code; success is RET_OK rather than 200.
            return (int)RETURN_TYPE.RET_OK;
        }

        public int GET_SERVER_LIST(Int64 serverType, List<ComponentStubModel> serverList)
        {
            List<ComponentStubModel> lstAll;
            int nRes = GetAllComponents(out lstAll);
            // Matches are appended to serverList; the caller's list is not cleared and must not be
            // null.
            if (nRes == (int)HTTP_STATUS_CODE.OK)
                serverList.AddRange(lstAll.FindAll(x => x.type == serverType));
            return nRes;
        }

        /// <summary>
        /// The server components: media gateways, HA servers, transaction servers and external
        /// component servers.
        /// </summary>
        public int GET_SERVER_LIST(List<ComponentStubModel> serverList)
        {
            List<ComponentStubModel> lstAll;
            int nRes = GetAllComponents(out lstAll);
            if (nRes == (int)HTTP_STATUS_CODE.OK)
            {
                // Only these four type codes count as servers; recorders and other components are
                // left out.
                serverList.AddRange(lstAll.FindAll(x => x.type == (long)CHANNEL_TYPE.MEDIA_GATEWAY || x.type == (long)CHANNEL_TYPE.HA_SERVER
                                                     || x.type == (long)CHANNEL_TYPE.TRANSACTION_SERVER || x.type == (long)CHANNEL_TYPE.EXTERNAL_COMPONENT));
            }
            return nRes;
        }

        public int GET_COMPONENTV2_LIST(string strServerUuid, List<ComponentStubModel> componentList)
        {
            List<ComponentStubModel> lstStub;
            HTTP_STATUS_CODE nRes = m_WebServiceStub.GET_COMPONENTV2_LIST(strServerUuid, out lstStub);
            // Appends on 200; any other status leaves componentList unchanged.
            if (nRes == HTTP_STATUS_CODE.OK && lstStub != null)
                componentList.AddRange(lstStub);
            return (int)nRes;
        }

        public int GET_COMPONENT_GUID_LIST(List<Guid> componentGuidList, List<ComponentStubModel> componentList)
        {
            List<ComponentStubModel> lstStub;
            // The stub queries the listed uids. Unknown uids simply yield no entry.
            HTTP_STATUS_CODE nRes = m_WebServiceStub.GET_DEVICE_BY_UIDLIST(componentGuidList, out lstStub);
            if (nRes == HTTP_STATUS_CODE.OK && lstStub != null)
                componentList.AddRange(lstStub);
            return (int)nRes;
        }

        public int GET_CHANNELV2_LIST(string strComponentUuid, List<ChannelStubModel> channelList)
        {
            List<ChannelStubModel> lstStub;
            HTTP_STATUS_CODE nRes = m_WebServiceStub.GET_CHANNELV2_LIST(strComponentUuid, out lstStub);
            if (nRes == HTTP_STATUS_CODE.OK && lstStub != null)
                channelList.AddRange(lstStub);
            return (int)nRes;
        }

        /// <summary>
        /// GET /v2/channel_mappings: the channel to media gateway mappings.
        /// </summary>
        public int GET_CHANNEL_MAPPING(List<ChannelMappingStubModel> lstChannelMappingModel)
        {
            List<ChannelMappingStubModel> lstStub;
            // GetV2List never gives a null list, so AddRange adds nothing on failure instead of
            // throwing.
            int nRes = GetV2List("/v2/channel_mappings", out lstStub);
            lstChannelMappingModel.AddRange(lstStub);
            return nRes;
        }

        /// <summary>
        /// Every channel of every component; componentGuid is set to the owning component.
        /// </summary>
        public int GET_ALL_CHANNELS(List<ChannelStubModel> lstChannelListModel)
        {
            List<ComponentStubModel> lstAll;
            // One request for the components, then one per component below.
            int nRes = GetAllComponents(out lstAll);
            if (nRes != (int)HTTP_STATUS_CODE.OK)
                return nRes;

            foreach (ComponentStubModel component in lstAll)
            {
                List<ChannelStubModel> lstStub;
                // A component whose channels cannot be read is skipped silently. The result still
                // reflects only the component list request.
                if (m_WebServiceStub.GET_CHANNELV2_LIST(component.guid, out lstStub) != HTTP_STATUS_CODE.OK || lstStub == null)
                    continue;
                foreach (ChannelStubModel channel in lstStub)
                {
                    // Some answers omit the owning component; filling it here lets GET_CHANNEL,
                    // UpdateAssign and UpdateCameraPreset read componentGuid.
                    if (channel.componentGuid == null)
                        channel.componentGuid = component.guid;
                    lstChannelListModel.Add(channel);
                }
            }
            return nRes;
        }

        public int GET_CHANNEL_GUID_LIST(List<Guid> channelGuidList, List<ChannelStubModel> channelList)
        {
            List<ChannelStubModel> lstAll = new List<ChannelStubModel>();
            // Each call reads every channel of every component, then filters locally.
            int nRes = GET_ALL_CHANNELS(lstAll);
            if (nRes == (int)HTTP_STATUS_CODE.OK)
                channelList.AddRange(lstAll.FindAll(x => channelGuidList.Exists(g => IsGuid(x.guid, g))));
            return nRes;
        }

        public int GET_ENTITY_GUID_LIST(List<Guid> entityGuidList, List<EntityStubModel> entityList)
        {
            List<EntityStubModel> lstAll;
            // Entities come from the channels' entity lists, so the cost is that of
            // GET_ALL_CHANNELS.
            int nRes = GetAllEntities(out lstAll);
            if (nRes == (int)HTTP_STATUS_CODE.OK)
                entityList.AddRange(lstAll.FindAll(x => entityGuidList.Exists(g => IsGuid(x.guid, g))));
            return nRes;
        }

        public int GET_CHANNEL(Guid channel_id, ref ChannelStubModel channel)
        {
            List<ChannelStubModel> lstAll = new List<ChannelStubModel>();
            int nRes = GET_ALL_CHANNELS(lstAll);
            if (nRes != (int)HTTP_STATUS_CODE.OK)
                return nRes;
            // First match wins. IsGuid compares parsed guids, so letter case in the stored string
            // does not matter.
            ChannelStubModel found = lstAll.Find(x => IsGuid(x.guid, channel_id));
            if (found == null)
                return (int)HttpStatusCode.NotFound;
            channel = found;
            return nRes;
        }

        /// <summary>
        /// Looks an entity up in the channels' entity lists. SUCCESS when found.
        /// </summary>
        public int SelectEntity(Guid EntityUID, ref EntityStubModel entityModel)
        {
            List<EntityStubModel> lstAll;
            // A failed read and a missing entity both give the same network error.
            if (GetAllEntities(out lstAll) != (int)HTTP_STATUS_CODE.OK)
                return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
            EntityStubModel found = lstAll.Find(x => IsGuid(x.guid, EntityUID));
            if (found == null)
                return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
            entityModel = found;
            // SUCCESS, unlike the v2 calls' HTTP status.
            return (int)RES_CODE.SUCCESS;
        }

        public int PUT_CHANNEL(Guid device_id, Guid channel_id, ChannelStubModel channel)
        {
            // The device uid is the component that owns the channel.
            return (int)m_WebServiceStub.PUT_CHANNEL(device_id, channel_id, channel);
        }

        /// <summary>
        /// The callers send the whole converted channel, so the patch is stored as a PUT.
        /// </summary>
        public int PATCH_CHANNEL(Guid device_id, Guid channel_id, ChannelStubModel channel)
        {
            // The request is a full PUT, so every field of channel replaces the stored one.
            return (int)m_WebServiceStub.PUT_CHANNEL(device_id, channel_id, channel);
        }

        public int PUT_COMPONENT(Guid uid, ComponentStubModel component)
        {
            return (int)m_WebServiceStub.PUT_COMPONENT(uid, component);
        }

        public int PATCH_COMPONENT(Guid uid, ComponentStubModel component)
        {
            // As with channels, a patch is sent as a full PUT.
            return (int)m_WebServiceStub.PUT_COMPONENT(uid, component);
        }

        public int PUT_SERVER(Guid uid, ComponentStubModel component)
        {
            // The server variants use the same component route as PUT_COMPONENT.
            return (int)m_WebServiceStub.PUT_COMPONENT(uid, component);
        }

        public int PATCH_SERVER(Guid uid, ComponentStubModel component)
        {
            return (int)m_WebServiceStub.PUT_COMPONENT(uid, component);
        }

        /// <summary>
        /// PUT /v2/components/{uid}/ddns/{ddns_type}; response gets the server's answer.
        /// </summary>
        public int PUT_COMPONENT_DDNS(Guid uid, string ddns_type, ref DDNSStubModel ddns, ref DDNSStubModel response)
        {
            string strRes = null;
            // true makes this a PUT. SendJson returns 0 on success, not an HTTP status.
            int nRes = SendJson("/v2/components/" + uid + "/ddns/" + ddns_type, ddns, true, ref strRes);
            if (nRes != 0)
                return nRes;
            // An answer that is not a DDNS model leaves response as the model that was sent.
            response = ObjConverter.FromJson<DDNSStubModel>(strRes) ?? ddns;
            // 200 keeps this call in line with the other v2 calls.
            return (int)HTTP_STATUS_CODE.OK;
        }

        public int UpdateMediaGatewayDDNS(Guid nUID, string strDDNS, string ip, uint nPort, bool bDDns)
        {
            DDNSStubModel ddns = new DDNSStubModel();
            // bDDns chooses "ddns" with host strDDNS; otherwise "ip", where address and port
            // matter.
            ddns.type = bDDns ? "ddns" : "ip";
            ddns.host = strDDNS;
            ddns.address = ip;
            // nPort is cast to int, so it must be at most int.MaxValue.
            ddns.port = (int)nPort;
            DDNSStubModel response = null;
            // 200 maps to 0 (success) and any other result to 1, which ToAdaptorResult turns into
            // the network error.
            return ToAdaptorResult(PUT_COMPONENT_DDNS(nUID, "mediagateway", ref ddns, ref response) == (int)HTTP_STATUS_CODE.OK ? 0 : 1);
        }

        #endregion

        #region Units: insert, update, delete, select

        /// <summary>
        /// Inserts any unit: components and channels go to /v2/components, everything else to
        /// /V1/Domain/{type}. A unit without a Uuid gets a new one, written to nUID.
        /// </summary>
        public int InsertUnit(BaseObj Obj, ref Guid nUID)
        {
            // Type checks are tried in order. Types not listed, such as TransactionServer and
            // Epos, fall through to the domain route /V1/Domain/{type}.
            if (Obj is MediaGateway)
                return InsertMediaGateway(Obj, ref nUID);
            if (Obj is Recorder)
                return InsertExternalDevice(Obj, ref nUID);
            if (Obj is Camera)
                return InsertExternalCamera(Obj, ref nUID);
            if (Obj is Sensor)
                return InsertExternalAlarmIn(Obj, ref nUID);
            if (Obj is Relay)
                return InsertExternalAlarmOut(Obj, ref nUID);
            if (Obj is RecordSchedule)
                return InsertRecordSchedule(Obj, ref nUID);
            // Schedules, sites, users, layouts and every other type not listed are stored as
            // domain records.
            return InsertDomain(Obj, ref nUID);
        }

        /// <summary>
        /// Each typed Insert… is the generic domain insert; the record's route comes from its
        /// runtime type, not from the method name.
        /// </summary>
        public int InsertSite(BaseObj Obj, ref Guid nUID) { return InsertDomain(Obj, ref nUID); }
        public int InsertUserGroup(BaseObj Obj, ref Guid nUID) { return InsertDomain(Obj, ref nUID); }
        public int InsertUser(BaseObj Obj, ref Guid nUID) { return InsertDomain(Obj, ref nUID); }
        public int InsertFavorite(BaseObj Obj, ref Guid nUID) { return InsertDomain(Obj, ref nUID); }
        public int InsertLayout(BaseObj Obj, ref Guid nUID) { return InsertDomain(Obj, ref nUID); }
        public int InsertEmail(BaseObj Obj, ref Guid nUID) { return InsertDomain(Obj, ref nUID); }
        public int InsertEventActionTable(BaseObj Obj, ref Guid nUID) { return InsertDomain(Obj, ref nUID); }
        public int InsertSchedule(BaseObj Obj, ref Guid nUID) { return InsertDomain(Obj, ref nUID); }

        public int InsertMediaGateway(BaseObj Obj, ref Guid nUID)
        {
            // NewUuid runs before conversion so that the model carries the new uid, and
            // PutComponent uses the same uid in the route.
            NewUuid(Obj);
            // nUID is written only when the PUT returns 200.
            return PutComponent(ObjConverter.convert((MediaGateway)Obj), Obj, ref nUID);
        }

        public int InsertExternalDevice(BaseObj Obj, ref Guid nUID)
        {
            NewUuid(Obj);
            return PutComponent(ObjConverter.convert((Recorder)Obj), Obj, ref nUID);
        }

        public int InsertExternalCamera(BaseObj Obj, ref Guid nUID)
        {
            NewUuid(Obj);
            // Channels are stored under their ParentUuid, so the component must exist and
            // ParentUuid must be set before insert.
            return PutChannel(ObjConverter.convert((Camera)Obj), Obj, ref nUID);
        }

        public int InsertExternalAlarmIn(BaseObj Obj, ref Guid nUID)
        {
            NewUuid(Obj);
            return PutChannel(ObjConverter.convert((Sensor)Obj), Obj, ref nUID);
        }

        public int InsertExternalAlarmOut(BaseObj Obj, ref Guid nUID)
        {
            NewUuid(Obj);
            return PutChannel(ObjConverter.convert((Relay)Obj), Obj, ref nUID);
        }

        public int UpdateUnit(BaseObj Obj)
        {
            // A local copy is needed as the ref argument. Its change after the PUT is not returned
            // to the caller.
            Guid nUID = Obj.Uuid;
            if (Obj is MediaGateway)
                return PutComponent(ObjConverter.convert((MediaGateway)Obj), Obj, ref nUID);
            if (Obj is TransactionServer)
                return PutComponent(ObjConverter.convert((TransactionServer)Obj), Obj, ref nUID);
            if (Obj is Recorder)
                return PutComponent(ObjConverter.convert((Recorder)Obj), Obj, ref nUID);
            if (Obj is Camera)
                return PutChannel(ObjConverter.convert((Camera)Obj), Obj, ref nUID);
            if (Obj is Sensor)
                return PutChannel(ObjConverter.convert((Sensor)Obj), Obj, ref nUID);
            if (Obj is Relay)
                return PutChannel(ObjConverter.convert((Relay)Obj), Obj, ref nUID);
            if (Obj is Epos)
                return PutChannel(ObjConverter.convert((Epos)Obj), Obj, ref nUID);
            // Record schedules have their own route. Every other unlisted type is updated as a
            // domain record.
            if (Obj is RecordSchedule)
                return UpdateRecordSchedule(Obj);
            return UpdateDomain(Obj);
        }

        /// <summary>
        /// The management server record has no uid in its route, since there is one per server.
        /// </summary>
        public int UpdateMgmt(BaseObj Obj) { return ToAdaptorResult(SendJson("/V1/Domain/ManagementServer", Obj)); }
        public int UpdateUserGroup(BaseObj Obj) { return UpdateDomain(Obj); }
        public int UpdateUser(BaseObj Obj) { return UpdateDomain(Obj); }
        public int UpdateFavorite(BaseObj Obj) { return UpdateDomain(Obj); }
        public int UpdateLayout(BaseObj Obj) { return UpdateDomain(Obj); }
        public int UpdateEmail(BaseObj Obj) { return UpdateDomain(Obj); }
        public int UpdateSite(BaseObj Obj) { return UpdateDomain(Obj); }
        public int UpdateEventActionTable(BaseObj Obj) { return UpdateDomain(Obj); }

        /// <summary>
        /// Stores the unit's assignment (PUT /V1/Domain/{type}/{uid}/assign).
        /// </summary>
        public int UpdateUnitAssignInfo(BaseObj Obj)
        {
            // The route uses the runtime type: a Site gives /V1/Domain/Site/{uid}/assign.
            return ToAdaptorResult(SendJson(DomainRoute(Obj.GetType(), Obj.Uuid) + "/assign", Obj));
        }

        /// <summary>
        /// Updates the management server, the client configuration and the GIS server record.
        /// </summary>
        public int UpdateManagementServer(ManagementServer mgmt, ClientConfig clientConfig, GISServerInfo gisServer, ref DdnsTest ddnsTest)
        {
            // With mgmt null, nRes stays 0, so the other records are still sent.
            int nRes = 0;
            if (mgmt != null)
                nRes = SendJson("/V1/Domain/ManagementServer", mgmt);
            // Each step runs only if the previous one succeeded. A client configuration failure
            // means the GIS record is not sent.
            if (nRes == 0 && clientConfig != null)
                nRes = SendJson("/V1/Domain/ClientConfig", clientConfig);
            if (nRes == 0 && gisServer != null)
                nRes = SendJson("/V1/Domain/GISServerInfo", gisServer);
            // ddnsTest is not touched.
            return ToAdaptorResult(nRes);
        }

        public int DeleteUnit(BaseObj Obj)
        {
            // Components are deleted by their own uid.
            if (Obj is MediaGateway || Obj is Recorder || Obj is TransactionServer)
                return DeleteRoute("/v2/components/" + Obj.Uuid);
            // Channels are deleted under their component, so ParentUuid must be right.
            if (Obj is Camera || Obj is Sensor || Obj is Relay || Obj is Epos)
                return DeleteRoute("/v2/components/" + Obj.ParentUuid + "/channels/" + Obj.Uuid);
            if (Obj is RecordSchedule)
                return DeleteRoute("/v2/recording_schedules/" + Obj.Uuid);
            // Everything else uses the domain route of its runtime type.
            return DeleteRoute(DomainRoute(Obj.GetType(), Obj.Uuid));
        }

        public int DeleteMediaGateway(BaseObj Obj)
        {
            return DeleteRoute("/v2/components/" + Obj.Uuid);
        }

        /// <summary>
        /// Deletes each recorder; the first failure is returned, the others are still tried.
        /// </summary>
        public int DeleteRecorders(List<BaseObj> objList)
        {
            // With results [ok, failA, failB] the method returns failA, and all three deletes are
            // still sent.
            int nResult = AdaptorErrors.ERR_ADAPTOR_SUCCESS;
            foreach (BaseObj obj in objList)
            {
                int nRes = DeleteRoute("/v2/components/" + obj.Uuid);
                if (nRes != AdaptorErrors.ERR_ADAPTOR_SUCCESS && nResult == AdaptorErrors.ERR_ADAPTOR_SUCCESS)
                    nResult = nRes;
            }
            return nResult;
        }

        public int DeleteEventType(uint nType)
        {
            // The type number goes into the route as decimal, e.g. 7 gives /v2/event_types/7.
            return DeleteRoute("/v2/event_types/" + nType);
        }

        /// <summary>
        /// One unit by uid: components from /v2/components, the rest from /V1/Domain. Null when
        /// not found.
        /// </summary>
        public BaseObj SelectUnit(Guid nUID, Type tID)
        {
            // These three are components; every other type is read as a domain record.
            if (tID == typeof(MediaGateway) || tID == typeof(Recorder) || tID == typeof(TransactionServer))
            {
                ComponentStubModel stub = null;
                if (GET_COMPONENT(nUID, ref stub) != (int)HTTP_STATUS_CODE.OK || stub == null)
                    return null;
                if (tID == typeof(MediaGateway))
                    return ObjConverter.convert(stub);
                if (tID == typeof(TransactionServer))
                    return ObjConverter.convertTS(stub);
                // Only Recorder is left in this branch.
                return ObjConverter.ConvertRecorder(stub);
            }

            string strJson;
            // Any non-zero request result, such as a missing record, gives null.
            if (GetJson(DomainRoute(tID, nUID), out strJson) != 0)
                return null;
            // Unreadable JSON, or JSON that is not a BaseObj, also gives null.
            return ObjConverter.FromJson(strJson, tID) as BaseObj;
        }

        public List<BaseObj> SelectUnitList(Type tID) { return SelectDomainList(tID, Guid.Empty); }
        public List<BaseObj> SelectSiteList() { return SelectDomainList(typeof(Site), Guid.Empty); }
        public List<BaseObj> SelectUserGroupList() { return SelectDomainList(typeof(UserGroup), Guid.Empty); }
        public List<BaseObj> SelectEmailList() { return SelectDomainList(typeof(Email), Guid.Empty); }
        public List<BaseObj> SelectAllEventActionTable() { return SelectDomainList(typeof(EventActionTable), Guid.Empty); }
        /// <summary>
        /// LDAP settings are read as BaseConfig from their own route.
        /// </summary>
        public List<BaseObj> SelectLDAP() { return SelectDomainList(typeof(BaseConfig), Guid.Empty, "/V1/Domain/LDAP"); }

        /// <summary>
        /// The users of one user group (all users for Guid.Empty).
        /// </summary>
        public List<BaseObj> SelectUserList(Guid nUserGroupID) { return SelectDomainList(typeof(User), nUserGroupID); }

        /// <summary>
        /// Favorites are layouts kept under their own route and filtered by owner uid.
        /// </summary>
        public List<BaseObj> SelectFavoriteList(Guid nUID) { return SelectDomainList(typeof(Layout), nUID, "/V1/Domain/Favorite"); }

        /// <summary>
        /// The event action table with this uid, or else the tables that belong to it.
        /// </summary>
        public List<BaseObj> SelectEventActionTable(Guid nUID)
        {
            // A uid that names no table lists the tables whose ParentUuid is that uid.
            return SelectOneOrChildren(typeof(EventActionTable), nUID);
        }

        /// <summary>
        /// The schedule with this uid, or else every schedule (the callers pass the server key for
        /// the full list).
        /// </summary>
        public List<BaseObj> SelectScheduleList(Guid nUID)
        {
            // Tries the schedule itself first, then schedules whose parent is nUID.
            List<BaseObj> lstOne = SelectOneOrChildren(typeof(ScheduleInfo), nUID);
            if (lstOne != null && lstOne.Count > 0)
                return lstOne;
            // When neither is found, every schedule is returned; passing the server key therefore
            // gives the full list.
            return SelectDomainList(typeof(ScheduleInfo), Guid.Empty);
        }

        /// <summary>
        /// The layouts of a user group: its own and those assigned to it in the layout assignment
        /// table. Guid.Empty (or the server key) gives every layout of the domain.
        /// </summary>
        public List<BaseObj> SelectLayoutList(Guid nUID)
        {
            // Every layout is read, then filtered here; a failed read returns null.
            List<BaseObj> lstAll = SelectDomainList(typeof(Layout), Guid.Empty);
            if (lstAll == null || nUID == Guid.Empty || nUID == m_nSMKey)
                return lstAll;

            Dictionary<string, string> assign = new Dictionary<string, string>();
            // The result is ignored. A table that cannot be read leaves assign empty, so only
            // owned and child layouts remain.
            SelectLayoutAssignTable(nUID, ref assign);
            // The cast holds because SelectDomainList read every entry as Layout. A layout passes
            // when its parent is the group, its owner is the group, or its uid is a key of the
            // assignment table.
            return lstAll.FindAll(x => x.ParentUuid == nUID || ((Layout)x).m_nOwnerShip == nUID || assign.ContainsKey(x.Uuid.ToString()));
        }

        public List<BaseObj> SelectLayout(Guid nParentUID, Guid nLayOutUID)
        {
            // Only the layout uid is used to find the layout.
            BaseObj layout = SelectUnit(nLayOutUID, typeof(Layout));
            // A missing layout gives null, not an empty list.
            if (layout == null)
                return null;
            return new List<BaseObj>() { layout };
        }

        /// <summary>
        /// The layouts registered for the video management console (/V1/Domain/VMCLayout).
        /// </summary>
        public List<BaseObj> SelectLayoutListForVMC()
        {
            return SelectDomainList(typeof(Layout), Guid.Empty, "/V1/Domain/VMCLayout");
        }

        public bool IsLayoutForVMC(Guid nUID)
        {
            string strJson;
            // Any successful GET counts as registered, even with an empty body.
            return GetJson("/V1/Domain/VMCLayout/" + nUID, out strJson) == 0;
        }

        /// <summary>
        /// Fills the layout from its map record (/V1/Domain/Layout/{uid}/map), when it has one.
        /// </summary>
        public void SelectMapInfo(BaseObj layoutInfo, bool bInitLoading)
        {
            if (layoutInfo == null)
                return;
            string strJson;
            // Only fields present in the map record are overwritten; a missing record leaves the
            // layout as it was.
            if (GetJson(DomainRoute(typeof(Layout), layoutInfo.Uuid) + "/map", out strJson) == 0)
                ObjConverter.Populate(strJson, layoutInfo);
        }

        /// <summary>
        /// Reads the management server, client configuration and GIS server records into the
        /// given objects. 0 when the management server record was read.
        /// </summary>
        public int SelectMgmt(ref ManagementServer mgmtServer, ref ClientConfig clientConfig, ref GISServerInfo gisServerInfo)
        {
            // Only the management server result decides the return value.
            int nRes = ReadInto("/V1/Domain/ManagementServer", ref mgmtServer);
            // Failures of these two reads are ignored. A null ref is replaced by a new object only
            // when its read succeeds.
            ReadInto("/V1/Domain/ClientConfig", ref clientConfig);
            ReadInto("/V1/Domain/GISServerInfo", ref gisServerInfo);
            return ToAdaptorResult(nRes);
        }

        /// <summary>
        /// The server's DDNS setting: GET /V1/Domain/DDNS {"id", "use", "active"}.
        /// </summary>
        public int SelectDDNS(ref string strDDNS, ref bool bDDNS, ref bool bActive)
        {
            string strJson;
            int nRes = GetJson("/V1/Domain/DDNS", out strJson);
            if (nRes != 0)
                return ToAdaptorResult(nRes);
            // A body that is not a JSON object gives the network error even though the request
            // succeeded.
            JObject obj = ObjConverter.FromJson<JObject>(strJson);
            if (obj == null)
                return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
            // Missing keys give "", false and false.
            strDDNS = (string)obj["id"] ?? "";
            bDDNS = obj["use"] != null && (bool)obj["use"];
            bActive = obj["active"] != null && (bool)obj["active"];
            return AdaptorErrors.ERR_ADAPTOR_SUCCESS;
        }

        /// <summary>
        /// Devices (recorders) with their channels, as SelectDeviceListByUID gives them.
        /// </summary>
        public List<BaseObj> SelectDeviceListInfo(Guid nUID)
        {
            // The single uid is wrapped in a list; false is passed as SelectDeviceListByUID's
            // second argument.
            return SelectDeviceListByUID(new List<Guid>() { nUID }, false);
        }

        public List<Site.Ordering> SelectOrdering(Guid nSiteUID)
        {
            string strJson;
            // A failed request gives null; unreadable JSON also gives null, through FromJson.
            if (GetJson(DomainRoute(typeof(Site), nSiteUID) + "/ordering", out strJson) != 0)
                return null;
            return ObjConverter.FromJson<List<Site.Ordering>>(strJson);
        }

        public int UpdateOrdering(BaseObj Obj)
        {
            // Obj must be a Site, because the cast throws otherwise. Only its ordering list is
            // sent.
            return ToAdaptorResult(SendJson(DomainRoute(typeof(Site), Obj.Uuid) + "/ordering", ((Site)Obj).m_lstOrdering));
        }

        #endregion

        #region Assignment tables

        public int UpdateSiteAssignTable(Guid siteGuid, List<string> guidList, SiteTableInfo.OPERATION operation)
        {
            List<AssignStubModel> list;
            // The stub's status is ignored. A failed read leaves list null, which UpdateAssign
            // treats as empty.
            m_WebServiceStub.GET_SITE_ASSIGN(siteGuid, out list);
            // The operation's enum name is what UpdateAssign compares against ADD, DELETE and
            // REMOVE.
            return UpdateAssign("/v2/sites/" + siteGuid + "/assign", list, guidList, operation.ToString());
        }

        public int UpdateUserGroupAssignTable(Guid userGroupGuid, List<string> guidList, SiteTableInfo.OPERATION operation)
        {
            List<AssignStubModel> list;
            // Same read-modify-write as the site table, on the user group's route.
            m_WebServiceStub.GET_USERGROUP_ASSIGN(userGroupGuid, out list);
            return UpdateAssign("/v2/usergroups/" + userGroupGuid + "/assign", list, guidList, operation.ToString());
        }

        /// <summary>
        /// Layout assignment of a user group: layout uid to value, kept at
        /// /V1/Domain/UserGroup/{uid}/layoutassign. New entries are merged into the stored ones.
        /// </summary>
        public int UpdateLayoutAssignTable(Guid userGroupGuid, Dictionary<string, string> userGroupMapping)
        {
            Dictionary<string, string> table = new Dictionary<string, string>();
            // The stored table is read first; a failed read starts from an empty table.
            SelectLayoutAssignTable(userGroupGuid, ref table);
            foreach (KeyValuePair<string, string> item in userGroupMapping)
                table[item.Key] = item.Value;
            // The whole merged table is written back.
            return ToAdaptorResult(SendJson(LayoutAssignRoute(userGroupGuid), table));
        }

        public int DeleteLayoutAssignTable(Guid userGroupGuid, List<string> layoutList)
        {
            Dictionary<string, string> table = new Dictionary<string, string>();
            SelectLayoutAssignTable(userGroupGuid, ref table);
            foreach (string strLayout in layoutList)
                table.Remove(strLayout);
            return ToAdaptorResult(SendJson(LayoutAssignRoute(userGroupGuid), table));
        }

        public int SelectLayoutAssignTable(Guid nUID, ref Dictionary<string, string> userGroupMapping)
        {
            string strJson;
            int nRes = GetJson(LayoutAssignRoute(nUID), out strJson);
            // On failure the caller's dictionary is left untouched.
            if (nRes != 0)
                return ToAdaptorResult(nRes);
            Dictionary<string, string> table = ObjConverter.FromJson<Dictionary<string, string>>(strJson);
            // A body that is not a string map adds nothing but still returns success.
            if (table != null)
            {
                if (userGroupMapping == null)
                    userGroupMapping = new Dictionary<string, string>();
                // Entries are merged into the caller's dictionary, which is not cleared first.
                foreach (KeyValuePair<string, string> item in table)
                    userGroupMapping[item.Key] = item.Value;
            }
            return AdaptorErrors.ERR_ADAPTOR_SUCCESS;
        }

        public PanoramaAssignInfo SelectPanoramaCameraAssignInfo(PanoramaAssignInfo Obj)
        {
            string strJson;
            // Fields missing from the record keep the values the caller passed in.
            if (GetJson("/V1/Domain/Panorama/" + Obj.Uuid, out strJson) == 0)
                ObjConverter.Populate(strJson, Obj);
            return Obj;
        }

        public int UpdatePanoramaCameraAssignInfo(PanoramaAssignInfo Obj, bool bDelete)
        {
            // bDelete removes the record instead of storing Obj.
            if (bDelete)
                return DeleteRoute("/V1/Domain/Panorama/" + Obj.Uuid);
            return ToAdaptorResult(SendJson("/V1/Domain/Panorama/" + Obj.Uuid, Obj));
        }

        #endregion

        #region PTZ, presets, light

        public List<PtzCtrl.ListItem> SelectCameraPreset(Guid nParentUID, Guid nUID)
        {
            string strJson;
            if (GetJson(PresetRoute(nParentUID, nUID), out strJson) != 0)
                return null;
            // Unreadable JSON gives null, as does a failed request.
            return ObjConverter.FromJson<List<PtzCtrl.ListItem>>(strJson);
        }

        /// <summary>
        /// Stores the camera's preset list (the request's m_lstItem) in place of the old one.
        /// </summary>
        public int UpdateCameraPreset(PtzCtrl Obj)
        {
            Guid nParent = Guid.Empty;
            ChannelStubModel channel = null;
            // The preset route needs the owning component, found by scanning every channel.
            if (GET_CHANNEL(Obj.Uuid, ref channel) == (int)HTTP_STATUS_CODE.OK && channel != null)
                Guid.TryParse(channel.componentGuid, out nParent);
            // Only the item list is sent, and it replaces the stored presets.
            return ToAdaptorResult(SendJson(PresetRoute(nParent, Obj.Uuid), Obj.m_lstItem));
        }

        public PresetGroupCtrl SelectPresetGroup(Guid Uuid)
        {
            string strJson;
            if (GetJson("/V1/Domain/PresetGroup/" + Uuid, out strJson) != 0)
                return null;
            // A missing group gives null.
            return ObjConverter.FromJson<PresetGroupCtrl>(strJson);
        }

        public int UpdatePresetGroup(PresetGroupCtrl obj)
        {
            return ToAdaptorResult(SendJson("/V1/Domain/PresetGroup/" + obj.Uuid, obj));
        }

        /// <summary>
        /// Takes the PTZ control of a camera for this session (PUT /V1/PTZ/{uid}/authority).
        /// </summary>
        public int GetPTZAuthority(Guid nUID)
        {
            Dictionary<string, string> body = new Dictionary<string, string>();
            // The user and the session are both sent, so the server can tie the control to this
            // login.
            body["user"] = m_nLogInUserUID.ToString();
            body["session"] = m_strSessionVal;
            return ToAdaptorResult(SendJson("/V1/PTZ/" + nUID + "/authority", body));
        }

        public int ReleasePTZAuthority(Guid nUID)
        {
            // Releasing deletes the authority record; no body is sent.
            return DeleteRoute("/V1/PTZ/" + nUID + "/authority");
        }

        /// <summary>
        /// Switches a device's light (PUT /V1/Device/{uid}/light {"on"}).
        /// </summary>
        public int LightControl(bool bOn, Guid nUID)
        {
            Dictionary<string, bool> body = new Dictionary<string, bool>();
            // The body is {"on": true} or {"on": false}.
            body["on"] = bOn;
            return ToAdaptorResult(SendJson("/V1/Device/" + nUID + "/light", body));
        }

        #endregion

        #region Type lists

        public void GetCameraTypeList(ref CameraType CameraTypeInfo)
        {
            // The result is discarded; on failure the ref keeps its old value.
            ReadInto("/V1/Domain/CameraType", ref CameraTypeInfo);
        }

        public void GetConfirmTypeList(ref ConfirmType ConfirmTypeInfo)
        {
            ReadInto("/V1/Domain/ConfirmType", ref ConfirmTypeInfo);
        }

        #endregion

        #region Federation

        public List<BaseObj> GetFederationSiteList()
        {
            // Every federated site is read; none is filtered out.
            return SelectDomainList(typeof(FederationSiteInfo), Guid.Empty, "/V1/Federation/Site");
        }

        public List<BaseObj> GetFederationRequestList(BaseObj unit)
        {
            // The unit argument does not affect the route, so every request is listed.
            return SelectDomainList(typeof(FederationSiteRequestInfo), Guid.Empty, "/V1/Federation/Request");
        }

        public List<BaseObj> GetFederationEventList(BaseObj unit)
        {
            return SelectDomainList(typeof(FederationEventInfo), Guid.Empty, "/V1/Federation/Event");
        }

        /// <summary>
        /// Adds a federated site (PUT /V1/Federation/Site/{uid}). status gets 0 when the server
        /// accepted it; the result is the federation request's own code.
        /// </summary>
        public int InsertFederatedSite(BaseObj Obj, ref Guid nUID, ref uint status)
        {
            // A site without a uid gets one before the route is built.
            NewUuid(Obj);
            int nRes = FederationRequest("/V1/Federation/Site/" + Obj.Uuid, Obj, true);
            if (nRes == (int)RES_CODE.SUCCESS)
            {
                nUID = Obj.Uuid;
                status = 0;
            }
            else
                status = (uint)nRes;
            // The federation helper's own code is returned, not mapped by ToAdaptorResult.
            return nRes;
        }

        public int UpdateFederationSiteInfo(BaseObj Obj) { return FederationRequest("/V1/Federation/Site/" + Obj.Uuid, Obj, true); }
        /// <summary>
        /// Sync and update send the same body to different routes.
        /// </summary>
        public int ManualSyncFederation(BaseObj Obj) { return FederationRequest("/V1/Federation/Site/" + Obj.Uuid + "/sync", Obj, true); }
        public int FederationRequestApprovalRejection(BaseObj Obj) { return FederationRequest("/V1/Federation/Request/" + Obj.Uuid, Obj, true); }
        public int DeleteFederation(BaseObj Obj) { return DeleteRoute("/V1/Federation/Site/" + Obj.Uuid); }
        public int DeleteFederatingSite(BaseObj Obj) { return DeleteRoute("/V1/Federation/Request/" + Obj.Uuid); }

        public int FederationEventConfig(List<BaseObj> Obj)
        {
            // An empty list sends nothing and returns SUCCESS.
            int nRes = (int)RES_CODE.SUCCESS;
            foreach (BaseObj item in Obj)
            {
                nRes = FederationRequest("/V1/Federation/Event/" + item.Uuid, item, true);
                // The first failure stops the loop. Earlier events stay configured and later ones
                // are not sent.
                if (nRes != (int)RES_CODE.SUCCESS)
                    break;
            }
            return nRes;
        }

        #endregion

        #region Tests

        /// <summary>
        /// Asks the server to send a test mail with the given settings (POST /V1/Test/Email).
        /// </summary>
        public int EmailTest(BaseObj Obj)
        {
            string strRes = null;
            // The unit's full JSON is the body.
            return WebServerRequest_EmailTest(Url("/V1/Test/Email"), ref strRes, ToBytes(Obj));
        }

        /// <summary>
        /// Asks the server to check a DDNS address (PUT /V1/Test/DDNS). 0 on success.
        /// </summary>
        public int DdnsTest(CHANNEL_TYPE nUnitType, Guid nUID, string strAddress, uint nPort, string strDdnsID)
        {
            DDNSStubModel ddns = new DDNSStubModel();
            // The unit type's enum name goes in type, and the uid goes in user.
            ddns.type = nUnitType.ToString();
            ddns.address = strAddress;
            ddns.port = (int)nPort;
            ddns.host = strDdnsID;
            ddns.user = nUID.ToString();
            string strRes = null;
            // The DDNS model is the body.
            return WebServerRequest_DDNS(Url("/V1/Test/DDNS"), ref strRes, ToBytes(ddns));
        }

        #endregion

        #region Logs

        public int SendCMSLog(ulong log_type, ulong sourceType, Guid uid, Guid device_uid, string class_name, string user_id, string keyword, string description, string local_time, ulong log_status, ulong res_code)
        {
            // Both log kinds use SendLog and differ only in the route part "cms" or "user".
            return SendLog("cms", log_type, sourceType, uid, device_uid, class_name, user_id, keyword, description, local_time, log_status, res_code);
        }

        public int SendUserLog(ulong log_type, ulong sourceType, Guid uid, Guid device_uid, string class_name, string user_id, string keyword, string description, string local_time, ulong log_status, ulong res_code)
        {
            return SendLog("user", log_type, sourceType, uid, device_uid, class_name, user_id, keyword, description, local_time, log_status, res_code);
        }

        /// <summary>
        /// Confirms an event log (PUT /V1/Log/confirm/{uid}); nConfirmTime gets the confirm time
        /// (UTC seconds since 1970).
        /// </summary>
        public int SendConfirmLog(Log logInfo, ref ulong nConfirmTime)
        {
            // The whole log goes in the body; the route names it by its uid.
            int nRes = ToAdaptorResult(SendJson("/V1/Log/confirm/" + logInfo.Uuid, logInfo));
            if (nRes == AdaptorErrors.ERR_ADAPTOR_SUCCESS)
                nConfirmTime = (ulong)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            return nRes;
        }

        public int SendTransferLog(Log logInfo)
        {
            // Same pattern as confirm, on the transfer route.
            return ToAdaptorResult(SendJson("/V1/Log/transfer/" + logInfo.Uuid, logInfo));
        }

        /// <summary>
        /// Runs a log query (POST /V1/Log/query with the query); the answer, the query with its
        /// results, is read back into logQuery.
        /// </summary>
        public int LogQueryExecute(ref LogQuery logQuery)
        {
            string strRes = null;
            // false makes this a POST; a non-zero result becomes the network error.
            int nRes = WebServerRequest(Url("/V1/Log/query"), ref strRes, ToBytes(logQuery), false);
            if (nRes != 0)
                return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
            // Only fields present in the answer overwrite logQuery; an unreadable answer leaves it
            // as sent.
            ObjConverter.Populate(strRes, logQuery);
            return AdaptorErrors.ERR_ADAPTOR_SUCCESS;
        }

        /// <summary>
        /// The event actions that ran for a log (/V1/Log/{uid}/eventaction).
        /// </summary>
        public List<BaseObj> GetEventAction(Log logInfo)
        {
            // The actions are read as EventActionTable records from the log's route.
            return SelectDomainList(typeof(EventActionTable), Guid.Empty, "/V1/Log/" + logInfo.Uuid + "/eventaction");
        }

        /// <summary>
        /// Posts this process's resource use (POST /V1/ResourceMonitoring). 0 on success.
        /// </summary>
        public int SendResourceMonitoringInfo(string strResourceMonitoringInfo)
        {
            string strRes = null;
            // The text is sent as UTF-8 bytes as it is, without serializing it again.
            return WebServerSendResourceMonitoringRequest(Url("/V1/ResourceMonitoring"), ref strRes, Encoding.UTF8.GetBytes(strResourceMonitoringInfo));
        }

        /// <summary>
        /// The server's health check answer of one type (GET /V1/HealthCheck/{type}); "" on failure.
        /// </summary>
        public string HealthCheckInfo(string HealthCheckType)
        {
            string strJson;
            // Any failure gives "", so callers cannot tell a failure from an empty answer.
            if (GetJson("/V1/HealthCheck/" + HealthCheckType, out strJson) != 0)
                return "";
            return strJson;
        }

        public string GetRaidStorageInfo()
        {
            // "raid" is the health check type for storage.
            return HealthCheckInfo("raid");
        }

        #endregion

        #region Announcement

        /// <summary>
        /// The announcements; a keyword keeps those whose title or a description holds it.
        /// </summary>
        public List<AnnouncementInfo> SelectAnnouncementList(uint nQueryType, string strQueryKeyword)
        {
            string strJson;
            // A failed request and an unreadable list both give null.
            if (GetJson("/V1/Domain/Announcement", out strJson) != 0)
                return null;
            List<Announcement> lstAnnouncement = ObjConverter.FromJson<List<Announcement>>(strJson);
            if (lstAnnouncement == null)
                return null;

            List<AnnouncementInfo> lstInfo = new List<AnnouncementInfo>();
            foreach (Announcement announcement in lstAnnouncement)
            {
                // Every announcement is converted before filtering, so filtering costs no extra
                // request.
                AnnouncementInfo info = ObjConverter.ConvertAnnouncement(announcement);
                // A key is the announcement's id (a change notice names the announcement by it) or
                // a word of its title or items.
                if (string.IsNullOrEmpty(strQueryKeyword) == false && announcement.AnnouncementID != strQueryKeyword && ObjConverter.HasKeyword(announcement, strQueryKeyword) == false)
                    continue;
                // Order follows the server's list.
                lstInfo.Add(info);
            }
            return lstInfo;
        }

        /// <summary>
        /// Adds an announcement with the next free id (one above the highest stored).
        /// </summary>
        public int InsertAnnouncement(AnnouncementInfo obj)
        {
            // Every announcement is read to find the highest id; a failed read counts as none.
            List<AnnouncementInfo> lstInfo = SelectAnnouncementList(0, null);
            long nMax = 0;
            if (lstInfo != null)
            {
                foreach (AnnouncementInfo info in lstInfo)
                    nMax = Math.Max(nMax, info.m_nAnnouncementID);
            }
            ObjConverter.SetAnnouncementID(obj, nMax + 1);
            // The announcement is stored with UpdateAnnouncement once its id is set.
            return UpdateAnnouncement(obj);
        }

        #endregion

        #region Configuration export/import, reset, files

        /// <summary>
        /// Resets the server's database (DELETE /V1/Domain/Database, 40 s). 0 on success.
        /// </summary>
        public int DBReset()
        {
            string strRes = "";
            // strRes receives the answer but is not returned; the method gives the request's code.
            return WebServerInitializeRequest(Url("/V1/Domain/Database"), ref strRes);
        }

        /// <summary>
        /// Downloads the server's configuration (GET /V1/Config/export) into strExportPath,
        /// reporting progress 0 and 100 through the callback (FuncNo 0).
        /// </summary>
        public int DBExportExecute(string strExportPath)
        {
            // Progress 0 is reported before the request, so the caller sees the start even if the
            // request hangs.
            CallBack((int)CALLBACK.CALLBACK_NOTIFY_FILE_DOWNLOAD_PROGRESS, 0, 0);
            string strJson;
            int nRes = GetJson("/V1/Config/export", out strJson);
            if (nRes == 0)
            {
                try
                {
                    // The answer is written as UTF-8 without a byte order mark, replacing any
                    // existing file.
                    File.WriteAllText(strExportPath, strJson, new UTF8Encoding(false));
                }
                catch (Exception ex)
                {
                    LogManager.OutputDebugString(Log_Const.LOG_INFORMATION, this, "[EXCEPTION] DBExportExecute : " + ex.Message, SUB_LOG_TYPE.LOG_TYPE_NETWORK);
                    // A write failure is reported as the network error, like a failed download.
                    nRes = AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
                }
            }
            // The end callback reports 100 with 0, or 0 with the error code.
            CallBack((int)CALLBACK.CALLBACK_NOTIFY_FILE_DOWNLOAD_PROGRESS, nRes == 0 ? 100u : 0u, nRes);
            return nRes;
        }

        /// <summary>
        /// Uploads a configuration file (PUT /V1/Config/import), reporting progress through the
        /// callback (FuncNo 1).
        /// </summary>
        public int DBImportExecute(string strImportPath)
        {
            CallBack((int)CALLBACK.CALLBACK_NOTIFY_FILE_UPLOAD_PROGRESS, 0, 0);
            byte[] data;
            try
            {
                // The whole file is read into memory before uploading.
                data = File.ReadAllBytes(strImportPath);
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(Log_Const.LOG_INFORMATION, this, "[EXCEPTION] DBImportExecute : " + ex.Message, SUB_LOG_TYPE.LOG_TYPE_NETWORK);
                // A read failure is reported through the callback with the same code the method
                // returns.
                CallBack((int)CALLBACK.CALLBACK_NOTIFY_FILE_UPLOAD_PROGRESS, 0, (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED);
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
            }
            string strRes = null;
            // true makes the upload a PUT.
            int nRes = WebServerRequest(Url("/V1/Config/import"), ref strRes, data, true);
            // Same end report as the export, on the upload function number.
            CallBack((int)CALLBACK.CALLBACK_NOTIFY_FILE_UPLOAD_PROGRESS, nRes == 0 ? 100u : 0u, nRes);
            return nRes;
        }

        /// <summary>
        /// Asks the server to restart with the imported configuration (PUT /V1/Config/import/restart).
        /// </summary>
        public int DBImportRestart()
        {
            string strRes = null;
            // An empty JSON object is sent because the request needs a body.
            return WebServerRequest(Url("/V1/Config/import/restart"), ref strRes, Encoding.UTF8.GetBytes("{}"), true);
        }

        /// <summary>
        /// Uploads the local file strFilePath (the callers pass the whole path) under the name
        /// strFileName (its own name when empty): PUT /V1/File/{type}/{index} {"FileName", "Data"
        /// (base64)}. A file without an index gets a new one, written to strFileIndex and registered
        /// under the file name (/V1/File/index/{name}).
        /// </summary>
        public int FileUpload(string strFilePath, string strFileName, FILE_TYPE nFileType, ref string strFileIndex, string queryString)
        {
            // The path is normalised to this system's separator before reading.
            string strPath = LocalPath(strFilePath);
            FileRecord record = new FileRecord();
            try
            {
                // An empty name falls back to the file's own name from the path.
                record.FileName = string.IsNullOrEmpty(strFileName) ? Path.GetFileName(strPath) : strFileName;
                record.Data = Convert.ToBase64String(File.ReadAllBytes(strPath));
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(Log_Const.LOG_INFORMATION, this, "[EXCEPTION] FileUpload : " + ex.Message, SUB_LOG_TYPE.LOG_TYPE_NETWORK);
                // Any read or encode failure, such as a missing file, gives this code; nothing is
                // sent.
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
            }

            if (string.IsNullOrEmpty(strFileIndex))
                strFileIndex = ((int)((DateTime.UtcNow.Ticks / TimeSpan.TicksPerMillisecond) % int.MaxValue)).ToString();

            string strRes = null;
            // queryString is appended to the route as given, after the index.
            int nRes = WebServerRequest(Url("/V1/File/" + nFileType + "/" + strFileIndex + (queryString ?? "")), ref strRes, ToBytes(record), true);
            if (nRes == 0)
                nRes = WebServerRequest(Url("/V1/File/index/" + Uri.EscapeDataString(record.FileName)), ref strRes, Encoding.UTF8.GetBytes(strFileIndex), true);
            return nRes;
        }

        /// <summary>
        /// Downloads the file strFileName (GET /V1/File/{type}/{index}; without an index, the index
        /// registered for the file name) and writes it to the local path strFilePath (the callers
        /// pass the whole path). 0 on success.
        /// </summary>
        public int FileDownload(string strFilePath, string strFileName, FILE_TYPE nFileType, string strFileIndex)
        {
            string strKey = strFileIndex;
            // Order of keys: the given index, else the index registered for the name if above 0,
            // else the name itself. "a.png" registered as 42 gives route …/42.
            if (string.IsNullOrEmpty(strKey))
            {
                string strName = string.IsNullOrEmpty(strFileName) ? Path.GetFileName(strFilePath) : strFileName;
                Int32 nIndex = GetFileIndex(strName);
                strKey = nIndex > 0 ? nIndex.ToString() : strName;
            }
            string strJson;
            // The key is escaped, since it may be a file name with spaces.
            int nRes = GetJson("/V1/File/" + nFileType + "/" + Uri.EscapeDataString(strKey), out strJson);
            if (nRes != 0)
                return nRes;

            FileRecord record = ObjConverter.FromJson<FileRecord>(strJson);
            // An answer without data gives NW_SVC_NOT_INITIALIZED even though the request
            // succeeded.
            if (record == null || record.Data == null)
                return (int)RES_CODE.NW_SVC_NOT_INITIALIZED;
            try
            {
                string strPath = LocalPath(strFilePath);
                string strDir = Path.GetDirectoryName(strPath);
                // Missing folders are created; a bare file name has no folder and needs none.
                if (string.IsNullOrEmpty(strDir) == false)
                    Directory.CreateDirectory(strDir);
                // The decoded bytes replace any existing file.
                File.WriteAllBytes(strPath, Convert.FromBase64String(record.Data));
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(Log_Const.LOG_INFORMATION, this, "[EXCEPTION] FileDownload : " + ex.Message, SUB_LOG_TYPE.LOG_TYPE_NETWORK);
                return (int)RES_CODE.ERR_MEMORY_ALLOCATION_FAILED;
            }
            return 0;
        }

        /// <summary>
        /// The index a file was uploaded under, or 0 when the server has no such file (the
        /// caller, Req_FileDownload, skips an index of 0).
        /// </summary>
        public Int32 GetFileIndex(string strFileName)
        {
            string strRes;
            // A null name is sent as "".
            if (GetJson("/V1/File/index/" + Uri.EscapeDataString(strFileName ?? ""), out strRes) != 0)
                return 0;
            int nIndex;
            // The answer may be a bare number or a JSON string: "42" and "\"42\"" both give 42.
            // Anything else gives 0.
            if (int.TryParse(strRes.Trim().Trim('"'), out nIndex))
                return nIndex;
            return 0;
        }

        /// <summary>
        /// A local path as the callers build it ("folder\\name") with this system's separator.
        /// </summary>
        private static string LocalPath(string strPath)
        {
            // strPath must not be null. "logs\\a.txt" becomes "logs/a.txt" where the separator is
            // '/'.
            return strPath.Replace('\\', Path.DirectorySeparatorChar);
        }

        private class FileRecord
        {
            /// <summary>
            /// The JSON shape shared by FileUpload and FileDownload: the name and the base64
            /// content.
            /// </summary>
            public string FileName;
            public string Data;
        }

        #endregion

        #region Decoder registration (IP video wall)

        /// <summary>
        /// Registers the decoder before it logs in (PUT /v2/components/{uid}, no session), with its
        /// OID as the property "oid": DeviceLogin later finds the registration by that OID and logs
        /// in with the uid and the OID. 0 on success, else the HTTP status or 1091.
        /// </summary>
        public int PreRegisterDecoder(BaseObj Obj)
        {
            // The uid is made first so the model and the route use the same value.
            NewUuid(Obj);
            DecoderServer decoder = (DecoderServer)Obj;
            ComponentStubModel stub = ObjConverter.convert(decoder);
            string strOID = "";
            // The OID bytes from the unit are written as text into strOID.
            CommUtil.ConvertbyteOIDTostrOID(ref strOID, CommUtil.GetOIDFromBaseUnit(decoder));
            // properties is replaced, so any properties from the conversion are dropped and only
            // "oid" is sent.
            stub.properties = new Dictionary<string, string>();
            stub.properties["oid"] = strOID;
            string strRes = null;
            // No session is needed here; the request goes through the pre-registration helper.
            return WebServerVMDPreRegRequest(Url("/v2/components/" + Obj.Uuid), ref strRes, ToBytes(stub), true);
        }

        /// <summary>
        /// Registers the decoder's monitors as its channels.
        /// </summary>
        public int PreRegisterDecoderMonitor(BaseObj Obj)
        {
            DecoderServer decoder = (DecoderServer)Obj;
            foreach (DecoderMonitor monitor in decoder.m_lstDecoderMonitor)
            {
                // A monitor without a uid gets one, and the object passed in keeps the new value.
                if (monitor.Uuid == Guid.Empty)
                    monitor.Uuid = Guid.NewGuid();
                string strRes = null;
                int nRes = WebServerVMDPreRegRequest(Url("/v2/components/" + decoder.Uuid + "/channels/" + monitor.Uuid), ref strRes, ToBytes(ObjConverter.convert(monitor)), true);
                // The first failure stops the loop; monitors already registered stay registered.
                if (nRes != 0)
                    return nRes;
            }
            return 0;
        }

        /// <summary>
        /// Maps the decoder to this management server (PUT /v2/components/{uid}/mapping).
        /// </summary>
        public int ServerComponentMapping(BaseObj Obj)
        {
            Dictionary<string, string> body = new Dictionary<string, string>();
            body["component"] = Obj.Uuid.ToString();
            // This management server's key is sent as the server the component belongs to.
            body["server"] = m_nSMKey.ToString();
            string strRes = null;
            // true makes this a PUT with the mapping body.
            return WebServerRequest(Url("/v2/components/" + Obj.Uuid + "/mapping"), ref strRes, ToBytes(body), true);
        }

        #endregion

        #region LDAP

        /// <summary>
        /// Starts a manual LDAP synchronisation (PUT /V1/Domain/LDAP/{uid}/sync).
        /// </summary>
        public int DoManualSyncLDAP(BaseObj Obj)
        {
            // The whole LDAP record is sent with the sync request.
            return ToAdaptorResult(SendJson("/V1/Domain/LDAP/" + Obj.Uuid + "/sync", Obj));
        }

        #endregion

        #region Request helpers

        /// <summary>
        /// Plain GET (or DELETE) through WebServerRequest_JSON.
        /// </summary>
        public int WebServerRequest(string strURL, ref string strResponseBuffer, bool bDelete)
        {
            // Forwards to the overload without a body; bDelete chooses DELETE over GET.
            return WebServerRequest_JSON(strURL, ref strResponseBuffer, bDelete);
        }

        /// <summary>
        /// A request with a body: PUT (bUpdate) or POST through WebServerRequest.
        /// </summary>
        public int WebServerRequest_JSON(string strURL, ref string strResponseBuffer, byte[] strContent, bool bUpdate)
        {
            // Forwards to the body overload; bUpdate true gives PUT, false gives POST.
            return WebServerRequest(strURL, ref strResponseBuffer, strContent, bUpdate);
        }

        private string Url(string strRoute)
        {
            return m_strHttp + m_WebServerURL + ":" + m_nV1Port + strRoute;
        }

        private string StubAddress()
        {
            // For https the stub address carries the scheme; for http it is the bare host.
            if (m_strHttp == "https://")
                return m_strHttp + m_WebServerURL;
            return m_WebServerURL;
        }

        private static string DomainRoute(Type tID, Guid nUID)
        {
            // The route uses the type's short name: a Site gives /V1/Domain/Site/{uid}.
            return "/V1/Domain/" + tID.Name + "/" + nUID;
        }

        private static string LayoutAssignRoute(Guid nUserGroup)
        {
            return "/V1/Domain/UserGroup/" + nUserGroup + "/layoutassign";
        }

        private static string PresetRoute(Guid nParent, Guid nUID)
        {
            // Presets belong to a channel under its component.
            return "/v2/components/" + nParent + "/channels/" + nUID + "/presets";
        }

        private static byte[] ToBytes(object obj)
        {
            // Serialized with the shared settings, then UTF-8 encoded.
            return Encoding.UTF8.GetBytes(ObjConverter.ToJson(obj));
        }

        private static bool IsGuid(string strGuid, Guid nUID)
        {
            Guid g;
            // A null or malformed string never matches, even Guid.Empty.
            return Guid.TryParse(strGuid, out g) && g == nUID;
        }

        private static void NewUuid(BaseObj Obj)
        {
            // An existing uid is kept, so inserting an object twice targets the same record.
            if (Obj.Uuid == Guid.Empty)
                Obj.Uuid = Guid.NewGuid();
        }

        private static int ToAdaptorResult(int nRes)
        {
            // Only 0 is success: an HTTP 200 passed in still becomes the network error.
            return nRes == 0 ? AdaptorErrors.ERR_ADAPTOR_SUCCESS : AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
        }

        private void CallBack(int nFuncNo, UInt32 nProgress, int nErrorCode)
        {
            // A local copy is taken, so a Release on another thread between the check and the call
            // cannot null the delegate mid-call.
            Dele_WebServCallBack fn = m_fnCallBack;
            if (fn != null)
                fn(nFuncNo, nProgress, nErrorCode);
        }

        private static bool TcpAlive(string strIp, int nPort)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    // The connect is started asynchronously so it can be bounded by a timeout.
                    IAsyncResult ar = client.BeginConnect(strIp, nPort, null, null);
                    // After 3000 ms without a connection the check fails; disposing the client
                    // abandons the attempt.
                    if (ar.AsyncWaitHandle.WaitOne(3000) == false)
                        return false;
                    // EndConnect throws on a refused connection, which the catch turns into false.
                    client.EndConnect(ar);
                    return client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// PUT of obj's JSON at a route (WebServerRequest). 0 on success.
        /// </summary>
        private int SendJson(string strRoute, object obj)
        {
            string strRes = null;
            // The one-argument form always PUTs and discards the answer body.
            return SendJson(strRoute, obj, true, ref strRes);
        }

        private int SendJson(string strRoute, object obj, bool bUpdate, ref string strRes)
        {
            // Whether 0 means success depends on WebServerRequest; every caller here tests for 0.
            return WebServerRequest(Url(strRoute), ref strRes, ToBytes(obj), bUpdate);
        }

        /// <summary>
        /// GET of a route (WebServerRequest_JSON). 0 on success, strJson the body.
        /// </summary>
        private int GetJson(string strRoute, out string strJson)
        {
            // strJson is null until the request fills it.
            strJson = null;
            return WebServerRequest_JSON(Url(strRoute), ref strJson, false);
        }

        private int DeleteRoute(string strRoute)
        {
            string strRes = null;
            // Any failure collapses to the network error.
            return ToAdaptorResult(WebServerRequest_JSON(Url(strRoute), ref strRes, true));
        }

        private int FederationRequest(string strRoute, object obj, bool bUpdate)
        {
            string strRes = null;
            // The federation helper's code is returned unmapped.
            return WebServerRequestFederation(Url(strRoute), ref strRes, ToBytes(obj), bUpdate);
        }

        /// <summary>
        /// A v2 collection GET as a list (empty on failure); 200 on success.
        /// </summary>
        private int GetV2List<T>(string strRoute, out List<T> list)
        {
            string strJson;
            int nRes = GetJson(strRoute, out strJson);
            // A failed request gives an empty list and its own code. A 200 body that is not a list
            // of T gives INVALID_RESPONSE. Success gives 200.
            list = null;
            if (nRes == 0)
                list = ObjConverter.FromJson<List<T>>(strJson);
            if (list == null)
            {
                list = new List<T>();
                return nRes == 0 ? (int)HTTP_STATUS_CODE.INVALID_RESPONSE : nRes;
            }
            return (int)HTTP_STATUS_CODE.OK;
        }

        private int GetAllComponents(out List<ComponentStubModel> list)
        {
            return GetV2List("/v2/components", out list);
        }

        private int GetAllEntities(out List<EntityStubModel> list)
        {
            list = new List<EntityStubModel>();
            List<ChannelStubModel> lstChannels = new List<ChannelStubModel>();
            // The channels' status is returned, but entities from whatever channels were read are
            // still listed.
            int nRes = GET_ALL_CHANNELS(lstChannels);
            foreach (ChannelStubModel channel in lstChannels)
            {
                if (channel.EntityList == null)
                    continue;
                foreach (EntityStubModel entity in channel.EntityList)
                {
                    // Missing back-references are filled from the channel, so entities can be
                    // placed under their channel and component.
                    if (entity.channelGuid == null)
                        entity.channelGuid = channel.guid;
                    if (entity.componentGuid == null)
                        entity.componentGuid = channel.componentGuid;
                    list.Add(entity);
                }
            }
            return nRes;
        }

        private int InsertDomain(BaseObj Obj, ref Guid nUID)
        {
            // The uid is fixed before the route is built, so route and body agree.
            NewUuid(Obj);
            int nRes = SendJson(DomainRoute(Obj.GetType(), Obj.Uuid), Obj);
            // nUID is set only on success.
            if (nRes == 0)
                nUID = Obj.Uuid;
            return ToAdaptorResult(nRes);
        }

        private int UpdateDomain(BaseObj Obj)
        {
            // The update route uses the object's own uid and runtime type.
            return ToAdaptorResult(SendJson(DomainRoute(Obj.GetType(), Obj.Uuid), Obj));
        }

        private int PutComponent(ComponentStubModel stub, BaseObj Obj, ref Guid nUID)
        {
            // Only 200 counts as success; any other status becomes the network error.
            if (m_WebServiceStub.PUT_COMPONENT(Obj.Uuid, stub) != HTTP_STATUS_CODE.OK)
                return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
            nUID = Obj.Uuid;
            return AdaptorErrors.ERR_ADAPTOR_SUCCESS;
        }

        private int PutChannel(ChannelStubModel stub, BaseObj Obj, ref Guid nUID)
        {
            // The channel is stored under its ParentUuid.
            if (m_WebServiceStub.PUT_CHANNEL(Obj.ParentUuid, Obj.Uuid, stub) != HTTP_STATUS_CODE.OK)
                return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
            nUID = Obj.Uuid;
            return AdaptorErrors.ERR_ADAPTOR_SUCCESS;
        }

        /// <summary>
        /// The records of a collection (default /V1/Domain/{type name}) as objects of tID, those
        /// whose ParentUuid is nParent when nParent is not empty. Null when the request fails.
        /// </summary>
        private List<BaseObj> SelectDomainList(Type tID, Guid nParent, string strRoute = null)
        {
            string strJson;
            if (GetJson(strRoute ?? ("/V1/Domain/" + tID.Name), out strJson) != 0)
                return null;
            // A body that is not a JSON array gives null, the same as a failed request.
            JArray array = ObjConverter.FromJson<JArray>(strJson);
            if (array == null)
                return null;

            List<BaseObj> list = new List<BaseObj>();
            foreach (JToken item in array)
            {
                // Each element is read again as tID; elements that do not fit are skipped instead
                // of failing the whole list.
                BaseObj obj = ObjConverter.FromJson(item.ToString(), tID) as BaseObj;
                if (obj == null)
                    continue;
                // Guid.Empty means no parent filter.
                if (nParent != Guid.Empty && obj.ParentUuid != nParent)
                    continue;
                list.Add(obj);
            }
            return list;
        }

        private List<BaseObj> SelectOneOrChildren(Type tID, Guid nUID)
        {
            // A record with this uid wins; otherwise its children, which may be an empty list.
            BaseObj one = SelectUnit(nUID, tID);
            if (one != null)
                return new List<BaseObj>() { one };
            return SelectDomainList(tID, nUID);
        }

        /// <summary>
        /// Reads a record into obj (filled in place, or created when null). 0 on success.
        /// </summary>
        private int ReadInto<T>(string strRoute, ref T obj) where T : class
        {
            string strJson;
            int nRes = GetJson(strRoute, out strJson);
            if (nRes != 0)
                return nRes;
            // With a null obj and unreadable JSON, obj stays null and the result is still 0.
            if (obj == null)
                obj = ObjConverter.FromJson<T>(strJson);
            else
                ObjConverter.Populate(strJson, obj);
            return 0;
        }

        /// <summary>
        /// ADD adds the channels to the list, DELETE/REMOVE takes them out, any other operation
        /// replaces the list. The list is stored as a JSON array of AssignStubModel.
        /// </summary>
        private int UpdateAssign(string strRoute, List<AssignStubModel> list, List<string> guidList, string strOperation)
        {
            // A null stored list is treated as empty.
            if (list == null)
                list = new List<AssignStubModel>();
            // Any other operation, such as a replace, starts from an empty list, so only guidList
            // remains.
            if (strOperation != "ADD" && strOperation != "DELETE" && strOperation != "REMOVE")
                list.Clear();

            foreach (string strGuid in guidList)
            {
                // Guids are matched as exact strings, so letter case must be the same as stored.
                AssignStubModel found = list.Find(x => x.channelGuid == strGuid);
                // Stored [A, B] with guidList [B, C]: ADD gives [A, B, C], DELETE gives [A], and
                // any other operation gives [B, C].
                if (strOperation == "DELETE" || strOperation == "REMOVE")
                {
                    if (found != null)
                        list.Remove(found);
                }
                else if (found == null)
                {
                    AssignStubModel item = new AssignStubModel();
                    item.channelGuid = strGuid;
                    ChannelStubModel channel = null;
                    Guid nChannel;
                    // The type and component are filled from the channel when it is found;
                    // otherwise only the guid is stored.
                    if (Guid.TryParse(strGuid, out nChannel) && GET_CHANNEL(nChannel, ref channel) == (int)HTTP_STATUS_CODE.OK && channel != null)
                    {
                        item.channelType = (int)channel.type;
                        item.componentGuid = channel.componentGuid;
                    }
                    list.Add(item);
                }
            }
            // The whole list is written back.
            return ToAdaptorResult(SendJson(strRoute, list));
        }

        private int SendLog(string strKind, ulong log_type, ulong sourceType, Guid uid, Guid device_uid, string class_name, string user_id, string keyword, string description, string local_time, ulong log_status, ulong res_code)
        {
            Dictionary<string, object> body = new Dictionary<string, object>();
            body["log_type"] = log_type;
            body["source_type"] = sourceType;
            body["uid"] = uid.ToString();
            body["device_uid"] = device_uid.ToString();
            body["class_name"] = class_name;
            body["user_id"] = user_id;
            body["keyword"] = keyword;
            body["description"] = description;
            body["local_time"] = local_time;
            body["log_status"] = log_status;
            body["res_code"] = res_code;
            // Each log gets a new uid in its route, so repeated sends create separate records.
            return ToAdaptorResult(SendJson("/V1/Log/" + strKind + "/" + Guid.NewGuid(), body));
        }

        private int SessionRequest(bool bForce, string strID, string strPwd, ref string LogInUserUID, ref string LogInUserGroupUID, ref string LogInSiteUID, ref uint LockTime, ref uint PasswordChangePeriod, string strIp, ref uint nLogInFailCnt, ref string strSessionID, ref uint nLicenseStatus, ref uint nLicenseFeatureID, ref uint nLicenseCap)
        {
            Dictionary<string, object> body = new Dictionary<string, object>();
            body["id"] = strID;
            body["password"] = strPwd;
            // force asks the server to end the account's other session (ForceLogInRequest).
            body["force"] = bForce;
            body["version"] = "0";
            body["client_type"] = 0;
            body["client_address"] = strIp;

            string strRes = "";
            // false makes the login a POST. The helper writes the fail count into nLogInFailCnt.
            int nRes = WebServerLogInRequest(Url("/v2/sessions"), ref strRes, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)), false, ref nLogInFailCnt);
            if (nRes != (int)RES_CODE.SUCCESS)
            {
                uint nLock;
                // On a lock, the answer body holds the lock time as a bare number; a body that
                // does not parse leaves LockTime unchanged.
                if ((nRes == (int)RES_CODE.NW_ERR_LOGIN_LOCK || nRes == (int)RES_CODE.NW_ERR_LOGIN_LOCK_WARNING) && uint.TryParse(strRes, out nLock))
                    LockTime = nLock;
                return nRes;
            }

            LogInAnswer answer = ObjConverter.FromJson<LogInAnswer>(strRes);
            // A 0 result without a session in the answer counts as not initialised, and no state
            // changes.
            if (answer == null || string.IsNullOrEmpty(answer.session))
                return (int)RES_CODE.NW_SVC_NOT_INITIALIZED;

            LogInUserUID = answer.user ?? "";
            LogInUserGroupUID = answer.usergroup ?? "";
            LogInSiteUID = answer.site ?? "";
            LockTime = answer.lock_time;
            PasswordChangePeriod = answer.password_change_period;
            nLicenseStatus = answer.license_status;
            nLicenseFeatureID = answer.license_feature_id;
            nLicenseCap = answer.license_cap;
            strSessionID = answer.session;

            // The session name defaults to "Session" when none was set.
            SetSessionInfo(string.IsNullOrEmpty(m_strSessionName) ? "Session" : m_strSessionName, answer.session);
            // The login id and password become the Basic key sent by AddAuthorizationHeader.
            SetAuthorizationKeyInfo(strID, strPwd);
            m_strLogInID = strID ?? "";
            m_strLogInPwd = strPwd ?? "";
            return 0;
        }

        /// <summary>The login answer of POST /v2/sessions.</summary>
        private class LogInAnswer
        {
            /// <summary>
            /// Field names match the answer's JSON keys, which Json.NET maps to these fields; keys
            /// that are absent leave null or 0.
            /// </summary>
            public string session;
            public string user;
            public string usergroup;
            public string site;
            public uint lock_time;
            public uint password_change_period;
            public uint license_status;
            public uint license_feature_id;
            public uint license_cap;
        }

        #endregion
    }
}
