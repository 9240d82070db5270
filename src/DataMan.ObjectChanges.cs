/*
 * Handles client requests that change or read server-side state: logging out, health checks,
 * saving and restoring the last layout set in the local database, resetting the system database,
 * adding, deleting and updating units, federation sites and components, and gathering the
 * video-wall object set for the logged-in group. Each handler reads its input from
 * ReqObj.m_lstData and forwards the work to m_WebSrvManager or m_DbMan. Most handlers put a result
 * code in ReqObj.m_nResCode and finish by passing ReqObj to OnResponse or OnResponseEx. Several
 * handlers replace m_lstData with the server's answer, so the same list carries the input in and
 * the output back. The handlers share class state: m_LogInUser, m_LogInUserGroup, m_nStatus and
 * the session lists held by m_WebSrvManager and m_MQManager.
 */
using System;
using System.Collections.Generic;
using System.Timers;

using LogLib;
using CommonLib;
using CommonLib.IManager;
using CommonLib.Channels;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization.Formatters.Binary;
using WebServiceStubDll;
using CommonLib.Control;
using System.Net.Configuration;
using System.Xml.Serialization;


namespace DllDataMan
{
    public partial class DataMan : BaseMan
    {
        /// <summary>
        /// Runs the full logout and hands back the same request object, for callers that expect a
        /// RequestObj rather than an int code.
        /// </summary>
        public RequestObj Req_ForceLogOut(RequestObj ReqObj)
        {
            // The int result is discarded; Req_LogOut already dispatches the response through
            // OnResponseEx, so nothing more is sent here.
            Req_LogOut(ReqObj);
            
            return ReqObj;
        }

        /// <summary>
        /// Precondition: m_lstData[0] must be a HealthcheckInfo, otherwise the cast throws; an
        /// empty list throws on the index. m_LogInUser must also be set, because its session key
        /// picks the server to ask.
        /// </summary>
        public RequestObj Req_GetHealthCheckInfo(RequestObj ReqObj)
        {
            HealthcheckInfo healthcheckInfo = (HealthcheckInfo)ReqObj.m_lstData[0];

            string result = "";
            // The server answers with a plain string for the requested check type, sent to the
            // login management server's key; that string becomes m_strHealthInfo.
            result = m_WebSrvManager.HealthCheckInfo(m_LogInUser.m_nLogInSMKey, healthcheckInfo.m_type);

            // The reply object carries only the caller's location and the result string; no other
            // field of the incoming HealthcheckInfo is copied across.
            HealthcheckInfo tempHealthcheckInfo = new HealthcheckInfo();
            tempHealthcheckInfo.m_Loction = healthcheckInfo.m_Loction;
            tempHealthcheckInfo.m_strHealthInfo = result;

            if (tempHealthcheckInfo != null)
            {
                // The request item is replaced by the reply, so the caller finds the answer at
                // m_lstData[0], the same slot it used for the query.
                ReqObj.m_lstData.Clear();
                ReqObj.m_lstData.Add(tempHealthcheckInfo);
            }

            return ReqObj;
        }

        /// <summary>
        /// Order matters: auto-login is switched off and the status set to STOP before the null
        /// check. Without a logged-in user, the service is still stopped, but 0 is returned with no
        /// response dispatched.
        /// </summary>
        public int Req_LogOut(RequestObj ReqObj)
        {
            m_LogInInfo.m_IsAutoLogIn = 0;
            m_nStatus = SERVICE_STATUS.STOP;

            // These empty values are written to every server key below, which blanks the stored
            // session id and version for that key.
            string strSessionID = "";
            string strVersion = "";

            if (m_LogInUser == null)
            {
                return 0;
            }

            // The login management server is handled first and then each entry of m_lstServerInfo
            // in the loop, with the same steps: logout request, session blanked, MQ stub
            // disconnected if an MQ manager exists.
            m_WebSrvManager.LogOutRequest(m_LogInUser.m_nLogInSMKey);
            m_WebSrvManager.SetSessionInfo(m_LogInUser.m_nLogInSMKey, strSessionID, strVersion);
            if (m_LogInFunc != null)
                m_LogInFunc.ClearSessionInfo();

            if (m_MQManager != null)
                m_MQManager.StubDisconnect(m_LogInUser.m_nLogInSMKey);
            
            // Example: a user with two extra servers in m_lstServerInfo produces three
            // LogOutRequest calls in all, one for the login key and one for each extra server.
            for (int i = 0; i < m_LogInUser.m_lstServerInfo.Count; i++)
            {
                m_WebSrvManager.LogOutRequest(m_LogInUser.m_lstServerInfo[i].m_nSMKey);
                m_WebSrvManager.SetSessionInfo(m_LogInUser.m_lstServerInfo[i].m_nSMKey, strSessionID, strVersion);
                if (m_MQManager != null)
                    m_MQManager.StubDisconnect(m_LogInUser.m_lstServerInfo[i].m_nSMKey);
            }
            //// ver 3.5 add
            m_WebSrvManager.ClearAllSession();

            // After every MQ session is cleared, a single session for DEFAULT_SM_ZERO is added
            // back, so the MQ manager is left with that default session and not with none.
            if (m_MQManager != null)
            {
                m_MQManager.ClearAllSession();
                m_MQManager.AddMQSession(DEFAULT_SM_ZERO);
            }


            // The response goes out through OnResponseEx, and that call's value is the method's
            // result.
            return OnResponseEx(ReqObj);
        }

        /// <summary>
        /// Replaces the saved layouts in the local DB with the ones in the request. A null or empty
        /// list leaves the DB untouched and answers RES_CODE.NONE.
        /// </summary>
        public int Req_SetLastEnvironment(RequestObj ReqObj)
        {
            if ((ReqObj.m_lstData == null) || (ReqObj.m_lstData.Count == 0))
            {
                ReqObj.m_nResCode = RES_CODE.NONE;

                return OnResponseEx(ReqObj);
            }
            else
            {
                // All stored layouts are deleted before any insert, so the DB ends up holding
                // exactly this request's Layout items. The foreach casts each item to BaseConfig,
                // and the 'as' test then skips those that are not Layouts. Example: [Layout A,
                // other config, Layout B] stores A and B only.
                m_DbMan.DeleteAllLayout();

                if(ReqObj.m_lstData != null)
                {
                    
                    foreach (BaseConfig baseConfig in ReqObj.m_lstData)
                    {
                        Layout layout = baseConfig as Layout;
                        if(layout != null)
                        {
                            m_DbMan.InsertLayout(layout);
                        }
                    }
                }

                return OnResponseEx(ReqObj);
            }
        }

        /// <summary>
        /// Appends the stored layouts to m_lstData without clearing it, so any items already in the
        /// request stay in front of them. A null result from SelectLayoutList adds nothing but
        /// still sends the response.
        /// </summary>
        public int Req_GetLastEnvironment(ref RequestObj ReqObj)
        {
            // DB에서 정보를 꺼내 온다.
            List<BaseConfig> lstConfig = m_DbMan.SelectLayoutList();

            if(lstConfig != null)
            {
                foreach (BaseConfig item in lstConfig)
                {
                    ReqObj.m_lstData.Add(item);
                }
            }


            return OnResponseEx(ReqObj);
        }

        /// <summary>
        /// m_bInitializing is true only while DBReset runs. The server's return value is cast
        /// straight to RES_CODE, and 0 means success, which also moves the service to STOP.
        /// </summary>
        public int Req_SystemDB_Reset(RequestObj ReqObj)
        {
            int resCode = 0;

            m_bInitializing = true;

            resCode = m_WebSrvManager.DBReset();
            
            ReqObj.m_nResCode = (RES_CODE)resCode;

            m_bInitializing = false;
            if (resCode == 0)
            {
                m_nStatus = SERVICE_STATUS.STOP;
            }

            // This handler replies through OnResponse, while the logout and environment handlers
            // use OnResponseEx.
            return OnResponse(ReqObj);
        }

        // recorder
        public RequestObj Req_RegMediagateway(RequestObj ReqObj)
        {

            int resCode = 0;

            // Every item is inserted whatever its type. Uuid is overwritten with whatever id
            // InsertUnit leaves in ReqUUID, which starts as Guid.Empty, since new Guid() is all
            // zeros.
            foreach (BaseObj baseObj in ReqObj.m_lstData)
            {
                Guid ReqUUID = new Guid();

                int errorCode = m_WebSrvManager.InsertUnit(baseObj, ref ReqUUID);
                baseObj.Uuid = ReqUUID;
                resCode++;
            }

            // The list is refreshed from the server only when the first item is exactly a
            // MediaGateway, because GetType equality excludes subclasses. Any other list is
            // returned as inserted, with the new Uuids.
            if (ReqObj.m_lstData.Count > 0 && ReqObj.m_lstData[0].GetType() == typeof(MediaGateway))
            {
                List<BaseObj> lstGetCurrDataBaseObjComponent = new List<BaseObj>();

                foreach (BaseObj baseObj in ReqObj.m_lstData)
                {
                    Guid baseObjUid = baseObj.Uuid;

                    if (baseObj.GetType() == typeof(MediaGateway))
                    {
                        ComponentStubModel getCurrStubModelComponent = new ComponentStubModel();
                        // FindSMKey maps the new gateway's id to the key of the management server
                        // that holds it, which GET_COMPONENT needs to find the record.
                        Guid mediaGatewayServerMid = FindSMKey(baseObjUid);

                        int resCodeGetCurrStubModelComponent = m_WebSrvManager.GET_COMPONENT(mediaGatewayServerMid, baseObjUid, ref getCurrStubModelComponent);

                        if (resCodeGetCurrStubModelComponent == (int)HTTP_STATUS_CODE.OK)
                        {
                            // The stored component is converted back to a MediaGateway, so the
                            // caller receives the values the server now holds, not only the ones
                            // it sent.
                            MediaGateway ResponseBaseObj = ObjConverter.convert(getCurrStubModelComponent);

                            lstGetCurrDataBaseObjComponent.Add(ResponseBaseObj);
                        }
                    }
                }

                // If no GET_COMPONENT call returned OK, the list is left as inserted rather than
                // emptied, so the caller still sees the new Uuids.
                if (lstGetCurrDataBaseObjComponent.Count > 0)
                {
                    ReqObj.m_lstData.Clear();

                    for (int i = 0; i < lstGetCurrDataBaseObjComponent.Count; i++)
                    {
                        ReqObj.m_lstData.Add(lstGetCurrDataBaseObjComponent[i]);
                    }
                }
            }

            return ReqObj;
               
        }

        /// <summary>
        /// For each item: a SystemInfo is also written to the local DB, a Layout is owned by the
        /// logged-in group (m_LogInUserGroup must be set for that), and a Recorder is parented to
        /// externalComponentGuid. After that every item is inserted on the server.
        /// </summary>
        public int Req_AddObject(ref RequestObj ReqObj)
        {
            foreach (BaseObj baseObj in ReqObj.m_lstData)
            {
                if (baseObj.GetType() == typeof(SystemInfo))
                {
                    SystemInfo systemInfo = baseObj as SystemInfo;

                    m_DbMan.UpdateSystemInfo(systemInfo);
                }

                if(baseObj.GetType() == typeof(Layout))
                {
                    Layout layout = (Layout)baseObj;
                    layout.m_nOwnerShip = m_LogInUserGroup.Uuid;
                }

                // 27-03-2018: start code for external recorder
                if (baseObj is Recorder)
                    baseObj.ParentUuid = externalComponentGuid;
                // 27-03-2018: end code for external recorder

                Guid ReqUUID = Guid.Empty;
                // Success is judged by the id written into ReqUUID, not by a return value. An item
                // left with Guid.Empty marks the request SUB_OPERATION_FAILED while the remaining
                // items are still inserted.
                m_WebSrvManager.InsertUnit(baseObj, ref ReqUUID);
                
                //  start code for external recorder  01/06/2019 
                if (ReqUUID != Guid.Empty)
                {
                    baseObj.Uuid = ReqUUID;
                }
                else
                {
                    // Once set, the failure code stays even if later items succeed. Example: [A
                    // fails, B succeeds] answers SUB_OPERATION_FAILED, with only B holding a new
                    // Uuid.
                    ReqObj.m_nResCode = RES_CODE.SUB_OPERATION_FAILED;
                }
                // end code for external recorder
            }

            return OnResponse(ReqObj);
        }

        /// <summary>
        /// Each returned id is stored with the server's federation status. The cast requires that
        /// every item that gets an id is a FederationSiteInfo.
        /// </summary>
        public int Req_AddFederationObject(ref RequestObj ReqObj)
        {
            foreach (BaseObj baseObj in ReqObj.m_lstData)
            {
                Guid reqUUID = Guid.Empty;
                uint fed_status = 0;
                int resCode = m_WebSrvManager.InsertFederationUnit(baseObj, ref reqUUID, ref fed_status);
                if (reqUUID != Guid.Empty)
                {
                    baseObj.Uuid = reqUUID;
                    ((FederationSiteInfo)baseObj).m_fedStatus = (FederationStatus)fed_status;
                    
                }
                else
                {
                    // An item without an id puts the insert's own return code on the request; with
                    // several failures the last one is kept.
                    ReqObj.m_nResCode = (RES_CODE)resCode;
                }

            }

            return OnResponse(ReqObj);
        }

        // recorder
        public int Req_DeleteObject(ref RequestObj ReqObj)
        {
            int resCode;
            // The recorder-type sub-command deletes the whole list in one call and answers with
            // that call's code, skipping the per-object type dispatch below.
            if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.FB_RECORDERTYPE)
            {
                resCode = m_WebSrvManager.DeleteRecorders(ReqObj.m_lstData);
                ReqObj.m_nResCode = (RES_CODE)resCode;

                return OnResponse(ReqObj);
            }

            // Items are dispatched by exact runtime type. A MediaGateway deletion does not touch
            // m_nResCode, while each other branch overwrites it, so the last such item's code
            // wins. Example: [unit A fails, unit B succeeds] answers with B's code.
            foreach (BaseObj baseObj in ReqObj.m_lstData)
            {
                if (baseObj.GetType() == typeof(MediaGateway))
                {
                    m_WebSrvManager.DeleteMediaGateway(baseObj);
                }

                else if (baseObj.GetType() == typeof(FederationSiteInfo))
                {
                    resCode = m_WebSrvManager.DeleteFederatedSite(baseObj);
                    ReqObj.m_nResCode = (RES_CODE)resCode;
                }
                else if (baseObj.GetType() == typeof(FederationSiteRequestInfo))
                {
                    resCode = m_WebSrvManager.DeleteFederatingSite(baseObj);
                    ReqObj.m_nResCode = (RES_CODE)resCode;
                }
                else
                {
                    resCode = m_WebSrvManager.DeleteUnit(baseObj);
                    ReqObj.m_nResCode = (RES_CODE)resCode;
                }
            }

            return OnResponse(ReqObj);
            
        }
        /// <summary>
        /// Runs one manual directory sync per item. m_nResCode ends up holding only the last item's
        /// code, and an empty list leaves it unchanged.
        /// </summary>
        public int REQ_DoManualSyncLDAP(ref RequestObj ReqObj)
        {
            int resCode;
            foreach (BaseObj baseObj in ReqObj.m_lstData)
            {
                resCode = m_WebSrvManager.DoManualSyncLDAP(baseObj);
                ReqObj.m_nResCode = (RES_CODE)resCode;

            }
            return OnResponse(ReqObj);
        }


        /// <summary>
        /// A null list returns 0 with no response sent. Sub-commands are checked first and each one
        /// returns; only when none match are items updated one by one according to their type.
        /// </summary>
        public int Req_UpdateObject(ref RequestObj ReqObj)
        {

            int resCode = 0;

            if (ReqObj.m_lstData == null)
            {
                return resCode;
            }
            if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SITE_ASSIGN)
            {
                // These three sub-commands hand off to their own handlers, which put the code on
                // the request and send the response themselves.
                return Req_UpdateSiteAssign(ReqObj);
            }
            else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.USERGROUP_ASSIGN)
            {
                return Req_UpdateUserGroupAssign(ReqObj);
            }
            else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.COMPONENT_ORDER)
            {
                return Req_UpdateComponentOrdering(ReqObj);
            }
            else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.FB_PRESET_GROUP)
            {
                // Only the first item is used, and it must be a PresetGroupCtrl.
                PresetGroupCtrl presetGroupCtrl = (PresetGroupCtrl)ReqObj.m_lstData[0];
                resCode = m_WebSrvManager.UpdatePresetGroup(presetGroupCtrl);
                ReqObj.m_nResCode = (RES_CODE)resCode;
                return OnResponse(ReqObj);
            }

            else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.FB_UPDATE_FEDERATION)
            {
                // Only items that are exactly FederationSiteInfo are sent; other items are skipped
                // without changing m_nResCode. As elsewhere, the last update's code wins.
                foreach (BaseObj baseObj in ReqObj.m_lstData)
                {
                    if (baseObj.GetType() == typeof(FederationSiteInfo))
                    {
                        resCode = m_WebSrvManager.UpdateFederationSiteInfo(baseObj);
                        ReqObj.m_nResCode = (RES_CODE)resCode;
                    }
                }
                return OnResponse(ReqObj);
            }
            else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.FB_FEDERATION_REQ_APPROVAL_HANDLE)
            {
                foreach (BaseObj baseObj in ReqObj.m_lstData)
                {
                    resCode = m_WebSrvManager.FederationRequestApprovalRejection(baseObj);
                    ReqObj.m_nResCode = (RES_CODE)resCode;
                }
                return OnResponse(ReqObj);
            }
            else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.FEDERATIONEVENTINFO)
            {
                // The cast requires every item to be a FederationEventInfo. The items are gathered
                // so the whole set is configured in a single call.
                List<BaseObj> lstData = new List<BaseObj>();

                for (int i = 0; i < ReqObj.m_lstData.Count; i++)
                {
                    FederationEventInfo federationEventInfo = (FederationEventInfo)ReqObj.m_lstData[i];
                    lstData.Add(federationEventInfo);
                }

                resCode = m_WebSrvManager.FederationEventConfig(lstData);
                ReqObj.m_nResCode = (RES_CODE)resCode;
                return OnResponse(ReqObj);
            }
            else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.MANAGEMENTSERVER)
            {
                // Expects m_lstData[0] to be a ManagementServer and [1] a ClientConfig; 'as' gives
                // null for a wrong type, but the list needs at least two items. The GIS server
                // info is taken from the local data center and sent as it is.
                ManagementServer mserver = ReqObj.m_lstData[0] as CommonLib.Channels.ManagementServer;
                ClientConfig clientConfig = ReqObj.m_lstData[1] as CommonLib.Channels.ClientConfig;

                //checking in local for gis server ddns
                GISServerInfo gisSerInfo = (GISServerInfo)m_DataCenter.GetConfig(DEF_VALUE.DEFAULT_GISSERVER_GUID);
                DdnsTest ddnsTest = new DdnsTest();
                ReqObj.m_nResCode = (RES_CODE)m_WebSrvManager.UpdateManagementServer(mserver, clientConfig, gisSerInfo, ref ddnsTest);

                // The DDNS test result filled in by UpdateManagementServer is raised as a DDNSTEST
                // event before the response is sent.
                EventObj event_ddnstestchange = new EventObj(EVENT_TYPE.DDNSTEST);
                event_ddnstestchange.m_lstData.Add(ddnsTest);
                OnEvent(event_ddnstestchange);
                return OnResponse(ReqObj);
            }
            else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.GISSERVER)
            {
                //get management server and client config and update gisServerInfo
                ManagementServer mserver = (ManagementServer)m_DataCenter.GetChannel(DEF_VALUE.DEFAULT_MGMT_UID);
                // Mirrors the MANAGEMENTSERVER branch with the sources swapped: the management
                // server and client config come from the data center, and only the GIS info comes
                // from the request. No DDNSTEST event is raised here.
                ClientConfig clientConfig = (ClientConfig)m_DataCenter.GetConfig(DEF_VALUE.DEFAULT_CLIENTCONFIG_GUID);
                GISServerInfo gisSerInfo = ReqObj.m_lstData[0] as CommonLib.Channels.GISServerInfo;
                DdnsTest ddnsTest = new DdnsTest();

                ReqObj.m_nResCode = (RES_CODE)m_WebSrvManager.UpdateManagementServer(mserver, clientConfig, gisSerInfo, ref ddnsTest);
                return OnResponse(ReqObj);
            }

            // Fallback per-item update. SystemInfo is matched with 'is', so subclasses count too,
            // and goes to the local DB only. Recorder is matched by exact type and patched as a
            // component. Channels are patched with their parent id, gateways and transaction
            // servers as servers, and anything else goes through UpdateUnit.
            foreach (BaseObj baseObj in ReqObj.m_lstData)
            {
                if (baseObj is SystemInfo)
                {
                    m_DbMan.UpdateSystemInfo((SystemInfo)baseObj);
                }

                else if (baseObj.GetType() == typeof(Recorder))
                {
                    ComponentStubModel recorderModel = null;
                    recorderModel = ObjConverter.convert((Recorder)baseObj);

                    // A component is patched by its own id alone; only a result other than HTTP OK
                    // marks the request failed.
                    resCode = m_WebSrvManager.PATCH_COMPONENT(baseObj.Uuid, recorderModel);
                    if (resCode != (int)HTTP_STATUS_CODE.OK)
                    {
                        ReqObj.m_nResCode = RES_CODE.SUB_OPERATION_FAILED;
                    }
                }

                else if (baseObj is Camera || baseObj is Sensor || baseObj is Relay || baseObj is Epos)
                {
                    ChannelStubModel ChannelModel = null;
                    if (baseObj is Camera)
                        ChannelModel = ObjConverter.convert((Camera)baseObj);
                    else if (baseObj is Sensor)
                        ChannelModel = ObjConverter.convert((Sensor)baseObj);
                    else if (baseObj is Relay)
                        ChannelModel = ObjConverter.convert((Relay)baseObj);
                    else if (baseObj is Epos)
                        ChannelModel = ObjConverter.convert((Epos)baseObj);

                    // A channel is addressed under its owning device, so ParentUuid must hold that
                    // device's id for the patch to reach it.
                    resCode = m_WebSrvManager.PATCH_CHANNEL(baseObj.ParentUuid, baseObj.Uuid, ChannelModel);
                    if (resCode != (int)HTTP_STATUS_CODE.OK)
                    {
                        ReqObj.m_nResCode = RES_CODE.SUB_OPERATION_FAILED;
                    }
                }
                else if (baseObj is MediaGateway || baseObj is TransactionServer )
                {
                    
                    ComponentStubModel ComponentStubModel = null;
                    if (baseObj is MediaGateway)
                        ComponentStubModel = ObjConverter.convert((MediaGateway)baseObj);
                    else if (baseObj is TransactionServer)
                        ComponentStubModel = ObjConverter.convert((TransactionServer)baseObj);


                    // 27-03-2018: start code for external recorder
                    if (baseObj.GetType() == typeof(MediaGateway))
                    {
                        // The gateway is compared with the copy cached in the data center. A DDNS
                        // update is sent only when the DDNS use flag or the DDNS ID differs, and a
                        // gateway missing from the cache skips that step.
                        MediaGateway medgateway = (MediaGateway)m_DataCenter.GetChannel(baseObj.Uuid);
                        if (medgateway != null)
                        {
                            if ( (((MediaGateway) baseObj).NetInfo.m_bUseDdns != medgateway.NetInfo.m_bUseDdns) ||
                                 ((((MediaGateway)baseObj).NetInfo.m_strDdnsID != medgateway.NetInfo.m_strDdnsID) ))
                            {
                                // m_lstAddress and m_lstPort must each hold an entry keyed by
                                // ADDRESS_TYPE.IP_DDNS, or the lookups fail before the call is
                                // made.
                                resCode = m_WebSrvManager.UpdateMediaGatewayDDNS(
                                    baseObj.Uuid, 
                                     ((MediaGateway)baseObj).NetInfo.m_strDdnsID,
                                     ((MediaGateway)baseObj).NetInfo.m_lstAddress[ADDRESS_TYPE.IP_DDNS],
                                     ((MediaGateway)baseObj).NetInfo.m_lstPort[ADDRESS_TYPE.IP_DDNS],
                                     ((MediaGateway)baseObj).NetInfo.m_bUseDdns);

                                if (resCode == 0)
                                {
                                    ComponentStubModel = ObjConverter.convert((MediaGateway)baseObj);
                                }
                                else
                                {
                                    ComponentStubModel = ObjConverter.convert((MediaGateway)baseObj);
                                }
                            }
                        }
                    }
                    // 27-03-2018: end code for external recorder

                    resCode = m_WebSrvManager.PATCH_SERVER(baseObj.Uuid, ComponentStubModel);
                    // PATCH_SERVER's result replaces the DDNS call's value in resCode, so only the
                    // server patch decides whether the request is marked SUB_OPERATION_FAILED.
                    if (resCode != (int)HTTP_STATUS_CODE.OK)
                    {
                        ReqObj.m_nResCode = RES_CODE.SUB_OPERATION_FAILED;
                    }
                }

                else
                {
                    resCode = m_WebSrvManager.UpdateUnit(baseObj);

                    // UpdateUnit signals success with 0, unlike the PATCH calls above, which are
                    // compared with HTTP OK.
                    if (resCode != 0)
                    {
                        ReqObj.m_nResCode = RES_CODE.SUB_OPERATION_FAILED;
                    }
                }
            }

            return OnResponse(ReqObj);
        }

        /// <summary>
        /// A null list returns 0 with no response sent. Otherwise the ordering result is cast to
        /// RES_CODE and the response is dispatched.
        /// </summary>
        public int Req_UpdateComponentOrdering(RequestObj ReqObj)
        {
            int resCode = 0;
            if (ReqObj.m_lstData == null)
            {
                return resCode;
            }
            // Only the first item is used, and it must be a Site.
            Site site = (Site)ReqObj.m_lstData[0];
            resCode = m_WebSrvManager.UpdateOrdering(site);
            ReqObj.m_nResCode = (RES_CODE)resCode;

            return OnResponse(ReqObj);
        }

        /// <summary>
        /// Builds the video-wall object set for the logged-in group. Without a group, or with an
        /// empty group id, the handler answers NOT_LOGGED_IN_YET and also returns that code.
        /// </summary>
        public int Req_SvmAllObject(ref RequestObj ReqObj)
        {
            if (m_LogInUserGroup == null || m_LogInUserGroup.Uuid == Guid.Empty)
            {
                ReqObj.m_nResCode = RES_CODE.NOT_LOGGED_IN_YET;
                OnResponse(ReqObj);
                return (int)RES_CODE.NOT_LOGGED_IN_YET;
            }

            List<BaseObj> lstCurrDataBaseObj = null;

            try
            {
                lstCurrDataBaseObj = new List<BaseObj>();

                List<BaseObj> lstGetCurrDataBaseObjServer = new List<BaseObj>();

                m_LogInFunc.GetLoginUserSiteUID();

                // Result order: the user group first, then the servers, then each server's walls
                // and decoders, then the wall and monitor layouts, sequences and spots, and last
                // the VMC layouts.
                lstCurrDataBaseObj.Add(m_LogInUserGroup);

                Vmg vmg = null;

                List<ComponentStubModel> ComponentStubModels = new List<ComponentStubModel>() ;

                // Each returned server becomes a Vmg. A non-OK code leaves the server list empty,
                // which skips the per-server lookups below.
                int resCode = m_WebSrvManager.GET_SERVER_LIST(DEFAULT_SM_KEY, 4099, ComponentStubModels);

                if(resCode == (int)HTTP_STATUS_CODE.OK && ComponentStubModels != null)
                {
                    foreach (ComponentStubModel cs in ComponentStubModels)
                    {
                        vmg = ObjConverter.ConvertStubModelToVmg(cs);
                        lstGetCurrDataBaseObjServer.Add(vmg);
                    }
                }
                
                List<ComponentStubModel> ComponentStubModelDecoderServers;

                if (lstGetCurrDataBaseObjServer != null)
                {
                    lstCurrDataBaseObj.AddRange(lstGetCurrDataBaseObjServer);

                    foreach (BaseObj server in lstGetCurrDataBaseObjServer)
                    {
                        ComponentStubModelDecoderServers = new List<ComponentStubModel>();
                        // Each server's components are listed by its id, and only VIDEOWALL and
                        // DECODERSERVER entries are kept. Each kept entry gets the server as
                        // ParentUuid and is filled with its child monitors before being added.
                        resCode = m_WebSrvManager.GET_COMPONENTV2_LIST(DEFAULT_SM_KEY, server.Uuid.ToString(), ComponentStubModelDecoderServers); 

                        if(resCode == (int)HTTP_STATUS_CODE.OK && ComponentStubModelDecoderServers != null)
                        {
                            foreach (ComponentStubModel cs in ComponentStubModelDecoderServers)
                            {
                                if (cs.type == (int)CHANNEL_TYPE.VIDEOWALL)
                                {
                                    VideoWall videoWall = ObjConverter.ConvertStubModelToVideoWall(cs);
                                    videoWall.ParentUuid = server.Uuid;
                                    List<ChannelStubModel> wallMonitorStubModels = new List<ChannelStubModel>();
                                    // The monitor list is read from whatever the call put into it,
                                    // so an empty list gives a wall with no monitors.
                                    resCode = m_WebSrvManager.GET_CHANNELV2_LIST(DEFAULT_SM_KEY, videoWall.Uuid.ToString(), wallMonitorStubModels);
                                    foreach (ChannelStubModel wm in wallMonitorStubModels)
                                    {
                                        WallMonitor wallmonitor = ObjConverter.ConvertStubModelToWallMonitor(wm);
                                        wallmonitor.ParentUuid = videoWall.Uuid;
                                        videoWall.m_lstWallMonitor.Add(wallmonitor);
                                    }

                                    lstCurrDataBaseObj.Add(videoWall);
                                }
                                else if (cs.type == (int)CHANNEL_TYPE.DECODERSERVER)
                                {
                                    DecoderServer decoderServer = ObjConverter.ConvertDecoderServer(cs);
                                    decoderServer.ParentUuid = server.Uuid;
                                    // get decoderservers monitor list
                                    List<ChannelStubModel> decoderMonitorStubModels = new List<ChannelStubModel>();
                                    // Decoder monitors are attached in the same way as wall
                                    // monitors, each parented to its decoder server.
                                    resCode = m_WebSrvManager.GET_CHANNELV2_LIST(DEFAULT_SM_KEY, decoderServer.Uuid.ToString(), decoderMonitorStubModels);
                                    foreach (ChannelStubModel dm in decoderMonitorStubModels)
                                    {
                                        DecoderMonitor decoderMonitor = ObjConverter.ConvertDecoderMonitor(dm);
                                        decoderMonitor.ParentUuid = decoderServer.Uuid;
                                        decoderServer.m_lstDecoderMonitor.Add(decoderMonitor);
                                    }
                                    lstCurrDataBaseObj.Add(decoderServer);
                                }
                            }
                        }
                    }
                }

                {
                    // video wall layout
                    WebServiceStubDll.WallLayoutListStubModel wallLayoutList = new WebServiceStubDll.WallLayoutListStubModel();
                    // The layout, sequence and spot blocks each query the logged-in group with
                    // "deep" and run independently. A non-OK code or a null list in one block adds
                    // nothing and does not stop the blocks after it.
                    resCode = m_WebSrvManager.GET_WALL_LAYOUT_LIST(DEFAULT_SM_KEY, "", m_LogInUserGroup.Uuid.ToString(), "deep", ref wallLayoutList);
                    if (resCode == (int)HTTP_STATUS_CODE.OK && wallLayoutList != null && wallLayoutList.LayoutList != null)
                    {
                        foreach (WebServiceStubDll.WallLayoutStubModel wallLayout in wallLayoutList.LayoutList)
                        {
                            WallLayout wallLayoutObj = ObjConverter.ConvertStubModelToWallLayout(wallLayout);

                            lstCurrDataBaseObj.Add(wallLayoutObj);
                        }
                    }
                }

                {
                    // video wall sequence
                    WebServiceStubDll.SequenceListStubModel wallSequenceList = new WebServiceStubDll.SequenceListStubModel();
                    // The sequence list model keeps its items in LayoutList, which is why that
                    // property is tested here and not a sequence-named one.
                    resCode = m_WebSrvManager.GET_SEQUENCE_LIST(DEFAULT_SM_KEY, "", "wall", m_LogInUserGroup.Uuid.ToString(), "deep", ref wallSequenceList);
                    if (resCode == (int)HTTP_STATUS_CODE.OK && wallSequenceList != null && wallSequenceList.LayoutList != null)
                    {
                        foreach (WebServiceStubDll.SequenceStubModel wallSequence in wallSequenceList.LayoutList)
                        {
                            WallSequence wallSequenceObj = ObjConverter.ConvertStubModelToWallSequence(wallSequence);

                            lstCurrDataBaseObj.Add(wallSequenceObj);
                        }
                    }
                }

                {
                    // video wall spot
                    WebServiceStubDll.SpotListStubModel wallSpotList = new WebServiceStubDll.SpotListStubModel();
                    resCode = m_WebSrvManager.GET_SPOT_LIST(DEFAULT_SM_KEY, "", "wall", m_LogInUserGroup.Uuid.ToString(), "deep", ref wallSpotList);
                    if (resCode == (int)HTTP_STATUS_CODE.OK && wallSpotList != null && wallSpotList.SpotList != null)
                    {
                        foreach (WebServiceStubDll.SpotStubModel wallSpot in wallSpotList.SpotList)
                        {
                            WallSpot wallSpotObj = ObjConverter.ConvertStubModelToWallSpot(wallSpot);

                            lstCurrDataBaseObj.Add(wallSpotObj);
                        }
                    }
                }

                {
                    // monitor spot
                    WebServiceStubDll.SpotListStubModel monitorSpotList = new WebServiceStubDll.SpotListStubModel();
                    resCode = m_WebSrvManager.GET_SPOT_LIST(DEFAULT_SM_KEY, "", "monitor", m_LogInUserGroup.Uuid.ToString(), "deep", ref monitorSpotList);
                    if (resCode == (int)HTTP_STATUS_CODE.OK && monitorSpotList != null && monitorSpotList.SpotList != null)
                    {
                        foreach (WebServiceStubDll.SpotStubModel monitorSpot in monitorSpotList.SpotList)
                        {
                            MonitorSpot monitorSpotObj = ObjConverter.ConvertStubModelToMonitorSpot(monitorSpot);

                            lstCurrDataBaseObj.Add(monitorSpotObj);
                        }
                    }
                }
                {
                    // tile spot
                    WebServiceStubDll.SpotListStubModel tileSpotList = new WebServiceStubDll.SpotListStubModel();
                    resCode = m_WebSrvManager.GET_SPOT_LIST(DEFAULT_SM_KEY, "", "tile", m_LogInUserGroup.Uuid.ToString(), "deep", ref tileSpotList);
                    if (resCode == (int)HTTP_STATUS_CODE.OK && tileSpotList != null && tileSpotList.SpotList != null)
                    {
                        foreach (WebServiceStubDll.SpotStubModel tileSpot in tileSpotList.SpotList)
                        {
                            TileSpot tileSpotObj = ObjConverter.ConvertStubModelToTileSpot(tileSpot);

                            lstCurrDataBaseObj.Add(tileSpotObj);
                        }
                    }
                }
                {
                    // monitor sequence
                    WebServiceStubDll.SequenceListStubModel monitorSequenceList = new WebServiceStubDll.SequenceListStubModel();
                    resCode = m_WebSrvManager.GET_SEQUENCE_LIST(DEFAULT_SM_KEY, "", "monitor", m_LogInUserGroup.Uuid.ToString(), "deep", ref monitorSequenceList);
                    if (resCode == (int)HTTP_STATUS_CODE.OK && monitorSequenceList != null && monitorSequenceList.LayoutList != null)
                    {
                        foreach (WebServiceStubDll.SequenceStubModel monitorSequence in monitorSequenceList.LayoutList)
                        {
                            MonitorSequence monitorSequenceObj = ObjConverter.ConvertStubModelToMonitorSequence(monitorSequence);

                            lstCurrDataBaseObj.Add(monitorSequenceObj);
                        }
                    }
                }

                {
                    // non-video wall layout
                    List<BaseObj> lstVmcMonitorLayout = null;

                    // Monitor layouts for the VMC come from a separate call; a null result adds
                    // nothing.
                    lstVmcMonitorLayout = m_WebSrvManager.SelectLayoutListForVMC();
                    if (lstVmcMonitorLayout != null)
                    {
                        lstCurrDataBaseObj.AddRange(lstVmcMonitorLayout);
                        lstVmcMonitorLayout = null;
                    }
                }
            }
            catch (Exception err)
            {
                // An exception stops the gathering but keeps what was already collected. Example:
                // if the spot query throws, the group, servers, walls and wall layouts gathered so
                // far are still returned.
                LogManager.OutputDebugString(LogManager.MT_ERROR, this, "[EXCEPTION] SVM All Object Fail : " + err.Message, SUB_LOG_TYPE.EXCEPTION);
            }

            // The request's input items are cleared and replaced with the collected objects, so
            // the caller reads the result from m_lstData.
            if (lstCurrDataBaseObj != null)
            {
                ReqObj.m_lstData.Clear();
                foreach (BaseObj obj in lstCurrDataBaseObj)
                {
                    ReqObj.m_lstData.Add(obj);
                }
            }            

            return OnResponse(ReqObj);            
        }
    }
}
