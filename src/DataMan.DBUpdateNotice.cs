/*
 * Turns database-change notices from a management server into EventObj messages and hands them to
 * OnEvent, returning OnEvent's result, or 0 when a notice is ignored or its data cannot be loaded.
 * NotifySMDBUpdate first switches on the notice's operation. Create, update, delete and the
 * external-device operations only choose ON_ADD, ON_UPDATE or ON_DEL, while most other operations
 * are handled and finished in place. Notices that get past that switch then switch on uid_type,
 * which picks a sub-event and often refetches the full object through m_WebSrvManager, converting
 * it with ObjConverter. Many branches depend on CommUtil.GetModelType(), and several read or
 * change shared state such as m_nStatus, m_LogInUser and the web-server connection settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting;
using LogLib;
using CommonLib;
using CommonLib.IManager;
using CommonLib.Channels;
using CommonLib.Control;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using WebServiceStubDll;

namespace DllDataMan {
    public partial class DataMan : BaseMan {
        /// <summary>
        /// Event Dispatch
        /// </summary>
        public int NotifySMDBUpdate(Guid nSMKey, STW_CMS_DB_UPDATE pDBUpdateInfo) {
            // A null notice is dropped with 0. 0 is also what every ignored, filtered or failed
            // notice below returns.
            if (pDBUpdateInfo == null)
                return 0;

            // evt_obj is the single event that most paths fill in and dispatch. It is created once
            // here and never reassigned.
            EventObj evt_obj = new EventObj();
            try {

                // TryParse leaves m_Uuid as Guid.Empty when uid is null or malformed instead of
                // throwing. A bad uid therefore only fails later, where a branch calls new
                // Guid(pDBUpdateInfo.uid), which throws FormatException outside this try.
                Guid.TryParse(pDBUpdateInfo.uid, out evt_obj.m_Uuid);
                if (pDBUpdateInfo.parent_uid != null) {
                    // parent_uid is optional. When it is null, m_ParentUuid keeps its initial
                    // value, and branches that need a parent parse parent_uid again themselves.
                    Guid.TryParse(pDBUpdateInfo.parent_uid, out evt_obj.m_ParentUuid);
                }
            } catch (System.Exception ex) {
                LogManager.OutputDebugString(LogManager.MT_ERROR, this, String.Format("NotifySMDBUpdate exception :  operation({0}), parent_uid({1}), uid({2}), request_uid({3}),  uid_type({4}) ", pDBUpdateInfo.operation, pDBUpdateInfo.parent_uid, pDBUpdateInfo.uid, pDBUpdateInfo.request_uid, pDBUpdateInfo.uid_type) + ex.Message, SUB_LOG_TYPE.COMM);
                return 0;
            }

            // Every event defaults to TO_LOCAL delivery. Only the VMD event in the SSL-change
            // branch and the VMG update use RETURN_EVENT_TO_ORIGIN.
            evt_obj.m_nParam = (uint)PARAM_TYPE.TO_LOCAL;

            // Create, update and plain delete only choose the command here. The object-specific
            // work happens in the uid_type dispatch further down.
            if (pDBUpdateInfo.operation == (int)JH_CMS_DB_UPDATE_OPERATION_TYPE.JH_CMS_DB_CREATE) {
                evt_obj.m_nCommand = EVENT_TYPE.ON_ADD;
                
            } else if (pDBUpdateInfo.operation == (int)JH_CMS_DB_UPDATE_OPERATION_TYPE.JH_CMS_DB_UPDATE) {
                evt_obj.m_nCommand = EVENT_TYPE.ON_UPDATE;
                
            } else if (pDBUpdateInfo.operation == (int)JH_CMS_DB_UPDATE_OPERATION_TYPE.JH_CMS_DB_DELETE) {
                evt_obj.m_nCommand = EVENT_TYPE.ON_DEL;

                // A delete that carries a units list is a batch of channel uids. It is handled
                // entirely here and returns 0 on every model, without reaching the uid_type
                // dispatch or raising a general ON_DEL event.
                if (pDBUpdateInfo.units != null && pDBUpdateInfo.units.Length > 0) {
                    // LOCAL NVR OR VMD ONLY
                    if(CommUtil.GetModelType() == MODEL_TYPE.LOCAL_NVR || CommUtil.GetModelType() == MODEL_TYPE.VMD) {
                        foreach(string uids in pDBUpdateInfo.units) {
                            // new Guid throws FormatException on a malformed entry, and since this
                            // loop has no try, that aborts the rest of the batch.
                            Guid delChannelUid = new Guid(uids);
                            BaseUnit delChannel = m_DataCenter.GetChannel(delChannelUid);
                            if (delChannel != null) {
                                
                                // Only recorder channels get a follow-up. Units of other channel
                                // types that are found are passed over without any log.
                                if (delChannel.ChannelType == (int)CHANNEL_TYPE.CHANNEL_RECORDER) {
                                    DeleteRecorderNotify(nSMKey, delChannelUid);
                                }
                            }
                            else {
                                // NO DATA
                                LogManager.OutputDebugString(LogManager.MT_ERROR, this, string.Format("Delete notification from SM - cannot find the unit {0}", delChannelUid), SUB_LOG_TYPE.COMM);
                            }
                        }
                    }
                    return 0;
                }
            } else if (pDBUpdateInfo.operation == (int)JH_CMS_DB_UPDATE_OPERATION_TYPE.JH_CMS_DB_INITIALIZE) {
                // Setting m_nStatus to UNLOADED before dispatch makes the later branches that test
                // it take their UNLOADED path. These include the license, federation, file-update
                // and local-NVR user checks.
                evt_obj.m_nCommand = EVENT_TYPE.ON_STATUS;
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_ONLY_DELETE;
                m_nStatus = SERVICE_STATUS.UNLOADED;
                return OnEvent(evt_obj);
            } else if (pDBUpdateInfo.operation == (int)JH_CMS_DB_UPDATE_OPERATION_TYPE.JH_CMS_DB_IMPORT) {
                // Import differs from initialize only in the sub-command it sends.
                evt_obj.m_nCommand = EVENT_TYPE.ON_STATUS;
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_STOP_BROADCASTING;
                m_nStatus = SERVICE_STATUS.UNLOADED;
                return OnEvent(evt_obj);
            } else if (pDBUpdateInfo.operation == DB_NOTI_SSL_CHANGE) {
                // SSL-change handling re-probes the server to decide whether the web connection
                // uses the plain port or the SSL port the probe reports. It then updates the
                // web-server settings and m_LogInInfo to match. Once a port is known it returns 0,
                // whatever OnEvent returns.
                uint wl_status = 0;
                int ssl_port = 0;
                int plan_port = 0;
                uint use_ssl_flag = 0;
                bool bSSL = false;

                if (CommUtil.GetModelType() == MODEL_TYPE.VMD) {
                    // On a VMD the plain port comes from the registry. A failed read or a port of
                    // 0 aborts with MM_SERVICE_PORT_INVALID before any setting is touched.
                    if (CommUtil.GetRegValue("SVM(VMD)\\SMPort", ref plan_port) == false || plan_port == 0) {
                        return (int)RES_CODE.MM_SERVICE_PORT_INVALID;
                    }

                }else {
                    plan_port = m_LogInFunc.GetServerPlainPort();
                }
                // The probe returns a status and fills ssl_port through the ref argument. ssl_port
                // is only used when the status is neither 0 nor CODE_C_MM_UNKNOWN_PROTOCOL.
                wl_status = (uint)m_WebSrvManager.IsAliveServer_withSSL(DEFAULT_SM_KEY, m_LogInFunc.GetServerIp(), plan_port, ref ssl_port);

                // An unknown-protocol answer leaves the current web-server settings and
                // m_LogInInfo unchanged.
                if(wl_status == (uint)RESPONSE_CODE.CODE_C_MM_UNKNOWN_PROTOCOL) {
                    return 0;
                }
                else if (wl_status == 0) {
                    use_ssl_flag = 0;
                    m_WebSrvManager.SetWebServerInfo(DEFAULT_SM_KEY, m_LogInFunc.GetServerIp(), plan_port);
                    m_WebSrvManager.SetWebServerSSLInfo(DEFAULT_SM_KEY, use_ssl_flag);
                    m_LogInInfo.m_nPort = (uint)plan_port;
                    bSSL = false;
                }else {
                    use_ssl_flag = 1;
                    m_WebSrvManager.SetWebServerInfo(DEFAULT_SM_KEY, m_LogInFunc.GetServerIp(), ssl_port);
                    m_WebSrvManager.SetWebServerSSLInfo(DEFAULT_SM_KEY, use_ssl_flag);
                    m_LogInInfo.m_nPort = (uint)ssl_port;
                    bSSL = true;
                }

                // Only a VMD is told about the change. It refetches the management-server record
                // using DEFAULT_SM_KEY rather than nSMKey and sends it back as an
                // ON_UPDATE/EVENT_SM event.
                if (CommUtil.GetModelType() == MODEL_TYPE.VMD) {
                    EventObj vmd_evt = new EventObj();
                    ManagementServer mgmt_obj = new ManagementServer(Guid.Empty, Guid.Empty);
                    ClientConfig client_config_obj = new ClientConfig(Guid.Empty, Guid.Empty);
                    GISServerInfo gis_server_obj = new GISServerInfo();

                    // SelectMgmt fills all three objects through ref, but only mgmt_obj is used by
                    // this branch.
                    m_WebSrvManager.SelectMgmt(DEFAULT_SM_KEY, ref mgmt_obj, ref client_config_obj, ref gis_server_obj);

                    if (bSSL == true) {
                        // In SSL mode the certificate file is downloaded first. Only a download
                        // returning 0 marks the record as SSL with the certificate name. Otherwise
                        // the record keeps what SelectMgmt filled in and the event carries
                        // tcp_ssl_fail.
                        int download_ret = m_WebSrvManager.FileDownload(DEF_VALUE.CERTIFICATION_VMD_FILENAME, "", FILE_TYPE.FILE_CERTIFICATION, "");
                        if (download_ret == 0) {
                            mgmt_obj.NetInfo.m_bUseSSL = true;
                            mgmt_obj.m_strCertFileName = DEF_VALUE.CERTIFICATION_VMD_FILENAME;
                        }else {
                            vmd_evt.m_nResCode = RES_CODE.tcp_ssl_fail;
                        }
                    }
                    else {
                        mgmt_obj.NetInfo.m_bUseSSL = false;
                        mgmt_obj.m_strCertFileName = "";
                    }

                    // The result code sent to the VMD is the raw liveness status cast to RES_CODE,
                    // unless the certificate download failed.
                    if (vmd_evt.m_nResCode != RES_CODE.tcp_ssl_fail)
                        vmd_evt.m_nResCode = (RES_CODE)wl_status;
                    vmd_evt.m_lstData.Add(mgmt_obj);
                    vmd_evt.m_nCommand = EVENT_TYPE.ON_UPDATE;
                    vmd_evt.m_nSubCommand = SUB_EVENT_TYPE.EVENT_SM;
                    vmd_evt.m_nParam = (uint)PARAM_TYPE.RETURN_EVENT_TO_ORIGIN;
                    // The OnEvent result for the VMD event is discarded, and this branch returns 0
                    // below.
                    OnEvent(vmd_evt);
                }

                return 0;
            }
            else if (pDBUpdateInfo.operation == DB_NOTI_LICENSE_CHANGE) {
                // License loss only matters on LOCAL_NVR and FMS. On other models this branch does
                // not return, and the notice goes on to the uid_type dispatch without a command
                // chosen here.
                if (CommUtil.GetModelType() == MODEL_TYPE.LOCAL_NVR || CommUtil.GetModelType() == MODEL_TYPE.FMS) {
                    // The UNLOADED check makes the unload happen once. The first notice sets
                    // m_nStatus and dispatches an ON_STATUS event with
                    // SMART_M_SERVER_LICENSE_INVALID, and repeated notices return 0.
                    if (SERVICE_STATUS.UNLOADED != m_nStatus) {
                        EventObj unload_event = new EventObj();
                        unload_event.m_nCommand = EVENT_TYPE.ON_STATUS;
                        unload_event.m_Uuid = new Guid(pDBUpdateInfo.uid);
                        unload_event.m_nParam = (uint)PARAM_TYPE.TO_LOCAL;
                        unload_event.m_nResCode = CommonLib.RES_CODE.SMART_M_SERVER_LICENSE_INVALID;
                        m_nStatus = SERVICE_STATUS.UNLOADED;
                        return OnEvent(unload_event);
                    }
                    return 0;
                }
            }
            else if (pDBUpdateInfo.operation == DB_NOTI_FEDERATION_CHANGE) {
                // Federation change mirrors the license case, but only on FMS and with
                // FMS_LICENSE_INVALID. Other models also fall through to the uid_type dispatch.
                if (CommUtil.GetModelType() == MODEL_TYPE.FMS) {
                
                    if (SERVICE_STATUS.UNLOADED != m_nStatus) {
                        
                        EventObj unload_event = new EventObj();
                        unload_event.m_nCommand = EVENT_TYPE.ON_STATUS;
                        unload_event.m_Uuid = new Guid(pDBUpdateInfo.uid);
                        unload_event.m_nParam = (uint)PARAM_TYPE.TO_LOCAL;
                        unload_event.m_nResCode = CommonLib.RES_CODE.FMS_LICENSE_INVALID;
                        m_nStatus = SERVICE_STATUS.UNLOADED;
                        return OnEvent(unload_event);
                    }
                    return 0;
                }
            }
            else if (pDBUpdateInfo.operation == DB_NOTI_FILE_UPDATE) {
                // On LOCAL_NVR and VMD, a file-update notice is acted on only while the service is
                // loaded and only when the uid names a known panoramic camera. Every other case on
                // these models returns 0, while other models fall through to the uid_type
                // dispatch.
                if (CommUtil.GetModelType() == MODEL_TYPE.LOCAL_NVR || CommUtil.GetModelType() == MODEL_TYPE.VMD) {
                    if (SERVICE_STATUS.UNLOADED != m_nStatus) {
                        BaseObj base_obj = m_DataCenter.GetChannel(new Guid(pDBUpdateInfo.uid));
                      
                        if (base_obj != null && base_obj is Camera &&((Camera)base_obj).ChannelSubType == CHANNEL_SUB_TYPE.PANO_CAMERA) {
                            string strHome = CommUtil.GetDBPath();
                            // The map is downloaded into the database folder under LivePanoMap,
                            // named by the raw uid string. With a DB path of D:\DB, the file is
                            // D:\DB\LivePanoMap\<uid>.txt.
                            strHome = strHome + @"\LivePanoMap\" + pDBUpdateInfo.uid + ".txt";
                            
                            PanoramaMapInfo PanorMapInfo = new PanoramaMapInfo();
                            PanorMapInfo.m_strMapFilePath = strHome;
                            PanorMapInfo.Uuid =  new Guid(pDBUpdateInfo.uid);
                            PanorMapInfo.ParentUuid = base_obj.ParentUuid;
                            int ret = m_WebSrvManager.FileDownload(PanorMapInfo.m_strMapFilePath, "", FILE_TYPE.FILE_CAMERA_PANO_MAP, PanorMapInfo.Uuid.ToString());
                            EventObj FileUpdateEvent = new EventObj();
                            FileUpdateEvent.m_nCommand = EVENT_TYPE.ON_PANO_VIEW_MAP_UPDATE;
                            FileUpdateEvent.m_Uuid = new Guid(pDBUpdateInfo.uid);
                            FileUpdateEvent.m_nParam = (uint)PARAM_TYPE.TO_LOCAL;
                       
                            // The event is sent whatever the download result. m_bIsValid tells the
                            // receiver whether the map file is usable, and a missing file is
                            // treated the same as any other failure.
                            if(ret == (int)RES_CODE.SUCCESS) {
                                PanorMapInfo.m_bIsValid = true;
                            }else if(ret == (int)RES_CODE.MM_FILE_TRANSFER_NOT_FOUND_FILE) {
                                PanorMapInfo.m_bIsValid = false;
                            }else {
                                PanorMapInfo.m_bIsValid = false;
                            }

                            FileUpdateEvent.m_lstData.Add(PanorMapInfo);
                            return OnEvent(FileUpdateEvent);
                        }
                        return 0;
                    }
                    return 0;
                }
            }else if(pDBUpdateInfo.operation == DB_NOTI_FEDERATION_CONNECT) {
                // Federation connect looks up the newly connected site in the full site list for
                // nSMKey. It dispatches ON_ADD with every entry whose Uuid matches, which may be
                // none. Other models return 0.
                if (CommUtil.GetModelType() == MODEL_TYPE.LOCAL_NVR || CommUtil.GetModelType() == MODEL_TYPE.VMD)
                {
                    evt_obj.m_nCommand = EVENT_TYPE.ON_ADD;
                    evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_FEDERATION_SITE;
                    Guid connect_site_guid = new Guid(pDBUpdateInfo.uid);

                    List<BaseObj> connected_site_list = m_WebSrvManager.GetFederationSiteList(nSMKey);

                    foreach (BaseObj lst_var in connected_site_list)
                    {
                        if (lst_var.Uuid == connect_site_guid)
                        {
                            evt_obj.m_lstData.Add(lst_var);
                        }
                    }
                    return OnEvent(evt_obj);
                }
                return 0;
            }else if(pDBUpdateInfo.operation == DB_NOTI_FEDERATION_DISCONNECT) {
                // Disconnect needs no lookup: only the site's uid is sent, and only LOCAL_NVR
                // handles it.
                if (CommUtil.GetModelType() == MODEL_TYPE.LOCAL_NVR) {
                    evt_obj.m_nCommand = EVENT_TYPE.ON_DEL;
                    evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_FEDERATION_SITE;
                    evt_obj.m_Uuid = new Guid(pDBUpdateInfo.uid);
                    return OnEvent(evt_obj);
                }
                return 0;
            }
            else if (pDBUpdateInfo.operation == DB_NOTI_EXTERNAL_DEVICE_UPDATE) {
                // The external-device operations, like create, update and delete, only set the
                // command and continue to the uid_type dispatch.
                evt_obj.m_nCommand = EVENT_TYPE.ON_UPDATE;

            } else if (pDBUpdateInfo.operation == DB_NOTI_EXTERNAL_DEVICE_ADD) {
                evt_obj.m_nCommand = EVENT_TYPE.ON_ADD;
            } else if (pDBUpdateInfo.operation == DB_NOTI_EXTERNAL_DEVICE_DELETE) {
                evt_obj.m_nCommand = EVENT_TYPE.ON_DEL;
            } else if (pDBUpdateInfo.operation == DB_NOTI_MG_CHANGED) {
                // A media-gateway change is acted on only on FMS. It reloads the device list for
                // uid and reports that the first Recorder in it now belongs to that recorder's
                // ParentUuid.
                if (CommUtil.GetModelType() == MODEL_TYPE.FMS) {
                    List<BaseObj> device_list = m_WebSrvManager.SelectDeviceListInfo(nSMKey, new Guid(pDBUpdateInfo.uid));
                    if (device_list == null) {
                        LogLib.LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE DB_NOTI_MG_CHANGED : Device + Camera + Alarm + EPOS Info Loading fail!!!", SUB_LOG_TYPE.COMM);
                        return 0;
                    }
                    if (device_list != null) {
                        
                        // This placeholder is used when the list has no Recorder. new Guid() is
                        // Guid.Empty, so the event then names an empty device and an empty new
                        // gateway.
                        Recorder rec = new Recorder(new Guid(), new Guid(), RECORDER_TYPE.RECORDER_DVR);
                       
                        foreach (BaseObj device in device_list) {
                            if (device.GetType() == typeof(Recorder)){
                                rec = (Recorder)device;
                                break;
                            }
                        }

                        evt_obj.m_nCommand = EVENT_TYPE.ON_CHANGE_MULTI_MG;
                        
                        ChangeMediagatewayInfo ChangeMGInfo = new ChangeMediagatewayInfo();

                        ChangeMediagatewayInfo.DeviceInfo devInfo = new ChangeMediagatewayInfo.DeviceInfo();
                        // The old gateway is not looked up here, so it is sent as Guid.Empty.
                        devInfo.m_OldMediagatewayUuid = Guid.Empty;
                        devInfo.m_DeviceUuid = rec.Uuid;
                        ChangeMGInfo.ltDevice.Add(devInfo);
                        ChangeMGInfo.m_NewMediagatewayUuid = rec.ParentUuid;    //New MG UID
                        evt_obj.m_lstData.Add(ChangeMGInfo);

                        return OnEvent(evt_obj);
                    }
                    return 0;
                }
                return 0;
            }else if (pDBUpdateInfo.operation == DB_NOTI_DEVICE_ACTIVE) {
                // Activation is only handled for transaction-server channels. Other uid types, and
                // uids m_DataCenter does not know, return 0.
                if (pDBUpdateInfo.uid_type == (int)CHANNEL_TYPE.CHANNEL_TS) {
                    TransactionServer devInfo = (TransactionServer)m_DataCenter.GetChannel(new Guid(pDBUpdateInfo.uid));
                    if (devInfo != null) {
                        //TS Event Info
                        List<BaseUnit> lstTSEvent = new List<BaseUnit>();
                        m_DataCenter.GetSubChannels(devInfo.Uuid, ref lstTSEvent);
                        // The TS and each of its sub-channels are marked active on the objects
                        // m_DataCenter returned, before dispatch. The event list holds the TS
                        // first, then its sub-channels in the order GetSubChannels filled them.
                        devInfo.Status = (ENTITY_STATUS)ETC_TYPE.FLAG_STRING_TRUE;

                        evt_obj.m_nCommand = EVENT_TYPE.ON_UPDATE;
                        evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_TS;
                        evt_obj.m_lstData.Add(devInfo);

                        if (lstTSEvent != null) {
                            for (int k = 0; k < lstTSEvent.Count; k++) {
                                lstTSEvent[k].Status = (ENTITY_STATUS)ETC_TYPE.FLAG_STRING_TRUE;
                            }
                        }

                        evt_obj.m_lstData.AddRange(lstTSEvent.Cast<BaseObj>().ToList());
                        return OnEvent(evt_obj);
                    }
                    return 0;
                }
                return 0;
            }else if (pDBUpdateInfo.operation == DB_NOTI_DEVICE_INACTIVE) {
                if (pDBUpdateInfo.uid_type == (int)CHANNEL_TYPE.CHANNEL_TS) {
                    TransactionServer devInfo = (TransactionServer)m_DataCenter.GetChannel(new Guid(pDBUpdateInfo.uid));
                    if (devInfo != null) {
                        //TS Event Info
                        List<BaseUnit> lstTSEvent = new List<BaseUnit>();
                        m_DataCenter.GetSubChannels(devInfo.Uuid, ref lstTSEvent);
                        // Mirror of the activation branch, with FLAG_STRING_FALSE in place of
                        // FLAG_STRING_TRUE.
                        devInfo.Status = (ENTITY_STATUS)ETC_TYPE.FLAG_STRING_FALSE;

                        evt_obj.m_nCommand = EVENT_TYPE.ON_UPDATE;
                        evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_TS;
                        evt_obj.m_lstData.Add(devInfo);

                        if (lstTSEvent != null) {

                            for (int k = 0; k < lstTSEvent.Count; k++) {
                                lstTSEvent[k].Status = (ENTITY_STATUS)ETC_TYPE.FLAG_STRING_FALSE;
                            }
                        }

                        evt_obj.m_lstData.AddRange(lstTSEvent.Cast<BaseObj>().ToList());

                        return OnEvent(evt_obj);
                    }
                    return 0;
                }
                return 0;
            }
            else {

                // Unrecognized operations are ignored.
                return 0;
            }

            // The uid_type dispatch is reached only by create, update and delete without units,
            // the external-device operations, and license, federation-change and file-update
            // notices on models those branches skip. Each branch sets a sub-command, then either
            // dispatches at once, returns 0 to drop the notice, or fills evt_obj.m_lstData and
            // falls through to the final dispatch.
            if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_MEDIA_GATEWAY) {
                // FMS does not accept media-gateway creations. Deletes are dispatched without
                // fetching anything, since they need only the uid already in evt_obj.
                if (evt_obj.m_nCommand == EVENT_TYPE.ON_ADD && CommUtil.GetModelType() == MODEL_TYPE.FMS)
                    return 0;

                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_MEDIA_GATEWAY;

                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
                    return OnEvent(evt_obj);

                MediaGateway mediagateway_info = null;

                ComponentStubModel stubModel = new ComponentStubModel();
                // GET_SERVER reports success as HTTP OK, and any other status drops the notice
                // after logging.
                int res = m_WebSrvManager.GET_SERVER(nSMKey, new Guid(pDBUpdateInfo.uid), ref stubModel);
                if(res != (int)HTTP_STATUS_CODE.OK) {
                    LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : Media Gateway Info Loading fail...!!!", SUB_LOG_TYPE.COMM);
                    return 0;
                }
                mediagateway_info = ObjConverter.convert(stubModel);

                // Whatever parent the server reports, the gateway is reattached under
                // DEFAULT_MGMT_UID before it is sent.
                if (mediagateway_info.ParentUuid != DEF_VALUE.DEFAULT_MGMT_UID) {
                    mediagateway_info.ParentUuid = DEF_VALUE.DEFAULT_MGMT_UID;
                }

                // An empty, not null, parent_uid turns the change into a delete, and this is
                // checked only after the server record has been fetched. A null parent_uid does
                // not match, so the gateway is then sent as an add or update.
                if (pDBUpdateInfo.parent_uid == "") {
                    evt_obj.m_nCommand = EVENT_TYPE.ON_DEL;
                    return OnEvent(evt_obj);
                }

                evt_obj.m_lstData.Add(mediagateway_info);

            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_TS) {
                // Same flow as the media gateway, without the parent override or the empty-parent
                // delete.
                if (evt_obj.m_nCommand == EVENT_TYPE.ON_ADD && CommUtil.GetModelType() == MODEL_TYPE.FMS)
                    return 0;

                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_TS;

                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
                    return OnEvent(evt_obj);

                TransactionServer ts_info = null;

                ComponentStubModel stubModel = new ComponentStubModel();
                int res = m_WebSrvManager.GET_SERVER(nSMKey, new Guid(pDBUpdateInfo.uid), ref stubModel);
                if (res != (int)HTTP_STATUS_CODE.OK) {
                    LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : TransactionServer Info Loading fail...!!!", SUB_LOG_TYPE.COMM);
                    return 0;
                }

                ts_info = ObjConverter.convertTS(stubModel);

                evt_obj.m_lstData.Add(ts_info);
            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_MG_SERVER) {
                // Media-gateway server records are ignored.
                return 0;
            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_MANAGEMENT_SERVER) {
                // Management-server changes send three objects: the server record plus
                // client-config and GIS records. The two extra records are given fixed default
                // Uuids and reparented under the server's Uuid.
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_SM;
                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
                    return OnEvent(evt_obj);

                
                ManagementServer mgmt_obj = new ManagementServer(Guid.Empty, Guid.Empty);
                ClientConfig client_config_obj = new ClientConfig(Guid.Empty, Guid.Empty);
                GISServerInfo gis_server_obj = new GISServerInfo();

                m_WebSrvManager.SelectMgmt(nSMKey, ref mgmt_obj, ref client_config_obj, ref gis_server_obj);

                client_config_obj.Uuid = DEF_VALUE.DEFAULT_CLIENTCONFIG_GUID;
                client_config_obj.ParentUuid = mgmt_obj.Uuid;

                gis_server_obj.Uuid = DEF_VALUE.DEFAULT_GISSERVER_GUID;
                gis_server_obj.ParentUuid = mgmt_obj.Uuid;

                String strDDNSID = "";
                bool bDDNS_State = false;
                bool bDDNS_Connected = false;
                // DDNS data is merged into the server record, with m_bUseDdns taken from
                // bDDNS_Connected.
                m_WebSrvManager.SelectDDNS(nSMKey, ref strDDNSID, ref bDDNS_State, ref bDDNS_Connected);
                mgmt_obj.NetInfo.m_strDdnsID = strDDNSID;
                mgmt_obj.NetInfo.m_bUseDdns = bDDNS_Connected;

                // On a VMD the SSL state is probed again with the registry port. Only
                // RESULT_NORMAL switches the record to SSL with the VMD certificate file name, and
                // any other status leaves what SelectMgmt returned.
                if (CommUtil.GetModelType() == MODEL_TYPE.VMD) {
                    uint dwStatus = 0;
                    int ssl_port = 0;
                    int plan_port = 0;

                    if (CommUtil.GetModelType() == MODEL_TYPE.VMD) {
                        CommUtil.GetRegValue("SVM(VMD)\\SMPort", ref plan_port);
                    }
                    
                    dwStatus = (uint)m_WebSrvManager.IsAliveServer_withSSL(DEFAULT_SM_KEY, m_LogInFunc.GetServerIp(), plan_port, ref ssl_port);
                    if (dwStatus == (uint)RESPONSE_CODE.RESULT_NORMAL) {
                        mgmt_obj.NetInfo.m_bUseSSL = true;
                        mgmt_obj.m_strCertFileName = DEF_VALUE.CERTIFICATION_VMD_FILENAME;
                    }
                }

                if (mgmt_obj == null) {
                    LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : Mgmt Info Loading fail...!!!", SUB_LOG_TYPE.COMM);
                    return 0;
                }

                evt_obj.m_lstData.Add(mgmt_obj);
                evt_obj.m_lstData.Add(client_config_obj);
                evt_obj.m_lstData.Add(gis_server_obj);
            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_SITE) {
                // Site deletes on LOCAL_NVR and VMD first run DeleteSiteNotify, and then every
                // model gets the ON_DEL event.
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_SITE;

                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL) {
                    if (CommUtil.GetModelType() == MODEL_TYPE.LOCAL_NVR || CommUtil.GetModelType() == MODEL_TYPE.VMD) {
                        DeleteSiteNotify(nSMKey, new Guid(pDBUpdateInfo.uid));
                    }
                    return OnEvent(evt_obj);
                }
                Site site = (Site)m_WebSrvManager.SelectUnit(nSMKey, new Guid(pDBUpdateInfo.uid), typeof(Site));

                if (site == null) {
                    LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : Site Info Loading fail...!!!", SUB_LOG_TYPE.COMM);
                    return 0;
                }
                
                // When the ordering query succeeds, it replaces the site's ordering list
                // wholesale. A null result keeps whatever SelectUnit loaded.
                List<Site.Ordering> ordering = m_WebSrvManager.SelectOrdering(nSMKey, site.Uuid);
                if (ordering != null) {
                    site.m_lstOrdering.Clear();
                    site.m_lstOrdering.AddRange(ordering);
                }

                evt_obj.m_lstData.Add(site);

                // For an update, FMS drops the notice entirely, so even the site just loaded is
                // not sent. Other models first dispatch a site-table event and then reach the
                // final dispatch with the site, so the table event goes out before the site event.
                if (evt_obj.m_nCommand == EVENT_TYPE.ON_UPDATE) {
                    if (CommUtil.GetModelType() == MODEL_TYPE.FMS) {
                        return 0;
                    }

                    // The table event is an INSERT keyed on DEFAULT_SITE_UID with the site as
                    // parent node. It lists every channel the assignment query returns for the
                    // site.
                    List<AssignStubModel> lstAssignInfo = new List<AssignStubModel>();
                    m_WebSrvManager.SelectSiteAssignInfo(site.Uuid, ref lstAssignInfo);
                    SiteTable table = m_DataCenter.GetSiteTable(DEF_VALUE.DEFAULT_SITE_UID);

                    SiteTableInfo siteTable = new SiteTableInfo();

                    siteTable.Uuid = DEF_VALUE.DEFAULT_SITE_UID;
                    siteTable.ParentNodeGuid = site.Uuid;
                    siteTable.Operation = SiteTableInfo.OPERATION.INSERT;

                    //보유 카메라 리스트 채우기 (변경 여부와 상관 없이)
                    if (lstAssignInfo != null) {
                        foreach (AssignStubModel info in lstAssignInfo) {
                            SiteTableInfo.ChannelAssignInfo channelAssign = new SiteTableInfo.ChannelAssignInfo();
                            channelAssign.ChannelNodeGuid = new Guid(info.channelGuid);
                            channelAssign.ChannelType = (CHANNEL_TYPE)info.channelType;
                            siteTable.ChannelNodeList.Add(channelAssign);
                        }
                    }

                    EventObj siteAssignEvent = new EventObj(EVENT_TYPE.ON_UPDATE, SUB_EVENT_TYPE.EVENT_UPDATE_SITE_TABLE);
                    siteAssignEvent.m_nParam = (uint)PARAM_TYPE.TO_LOCAL;
                    siteAssignEvent.m_lstData.Add(siteTable);
                    OnEvent(siteAssignEvent);
                } else if (evt_obj.m_nCommand == EVENT_TYPE.ON_ADD) {
                    // For an add, the new site itself is recorded as a child node of its parent
                    // with an UPDATE operation. This is the inverse of the update case, where the
                    // site is the parent.
                    SiteTableInfo siteTable = new SiteTableInfo();

                    siteTable.Uuid = DEF_VALUE.DEFAULT_SITE_UID;
                    siteTable.ParentNodeGuid = site.ParentUuid;
                    siteTable.Operation = SiteTableInfo.OPERATION.UPDATE;

                    SiteTableInfo.ChannelAssignInfo channelAssign = new SiteTableInfo.ChannelAssignInfo();
                    channelAssign.ChannelNodeGuid = site.Uuid;
                    channelAssign.ChannelType = site.ChannelType;
                    siteTable.ChannelNodeList.Add(channelAssign);

                    EventObj siteAssignEvent = new EventObj(EVENT_TYPE.ON_UPDATE, SUB_EVENT_TYPE.EVENT_UPDATE_SITE_TABLE);
                    siteAssignEvent.m_nParam = (uint)PARAM_TYPE.TO_LOCAL;
                    siteAssignEvent.m_lstData.Add(siteTable);
                    OnEvent(siteAssignEvent);
                }
            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_CAMERA) {
                // Camera, sensor and alarm-input branches share one pattern. A delete dispatches
                // at once. On FMS an add is accepted only when request_uid names a channel already
                // known as a TransactionServer. Otherwise the channel is fetched with GET_CHANNEL,
                // converted, and given parent_uid as its parent.
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_VIDEO;

                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
                    return OnEvent(evt_obj);

                if (evt_obj.m_nCommand == EVENT_TYPE.ON_ADD && CommUtil.GetModelType() == MODEL_TYPE.FMS) {
                    if (pDBUpdateInfo.request_uid != null) {
                                BaseUnit CHinfo = m_DataCenter.GetChannel(new Guid(pDBUpdateInfo.request_uid));

                        if (CHinfo != null && CHinfo is TransactionServer) {
                                    LogManager.OutputDebugString(1, this, string.Format("TS channel added ({0})", pDBUpdateInfo.uid), SUB_LOG_TYPE.COMM);
                        }else {
                            return 0;
                        } 
                    }else {
                        return 0;
                    }
                }

                Camera camera_info = null;

                ChannelStubModel stubModel = new ChannelStubModel();
                int res = m_WebSrvManager.GET_CHANNEL(nSMKey, new Guid(pDBUpdateInfo.uid), ref stubModel);
                if (res != (int)HTTP_STATUS_CODE.OK) {
                    LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : Camera Info Loading fail...!!!", SUB_LOG_TYPE.COMM);
                    return 0;
                }
                camera_info = ObjConverter.convertCamera(stubModel);
                // parent_uid must be a valid Guid string here, because new Guid throws on null or
                // malformed input.
                camera_info.ParentUuid = new Guid(pDBUpdateInfo.parent_uid);
                evt_obj.m_lstData.Add(camera_info);

                // On FMS a ghost channel is removed from every site table before the camera event
                // reaches the final dispatch.
                if(CommUtil.GetModelType() == MODEL_TYPE.FMS && (camera_info.Capability & DEF_CAP.DEF_CAP_GHOST_CHANNEL) == DEF_CAP.DEF_CAP_GHOST_CHANNEL) {
                    IList<SiteTable> lstSiteTable = m_DataCenter.GetAllSiteTable();
                    foreach (SiteTable sitetable in lstSiteTable) {
                        sitetable.DeleteNode(camera_info.Uuid);
                    }
                }
            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_CAMERA_MASK) {

                // A camera-mask notice is always sent as ON_SELECT_CAMERA_MASK with no
                // sub-command, whatever the operation. A failed fetch drops it without logging.
                evt_obj.m_nCommand = EVENT_TYPE.ON_SELECT_CAMERA_MASK;
                CameraMask camera_mask = new CameraMask();
                camera_mask.Uuid = new Guid(pDBUpdateInfo.uid);
                camera_mask.ParentUuid = new Guid(pDBUpdateInfo.parent_uid);

                int res = m_WebSrvManager.GetCameraMask(nSMKey,ref camera_mask);
                if (res != (int)RES_CODE.SUCCESS) {
                    return 0;
                }
                evt_obj.m_lstData.Add(camera_mask);
                return OnEvent(evt_obj);
            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_SENSOR) {
                // Sensors follow the camera pattern but skip the ghost-channel cleanup, and they
                // reach the final dispatch.
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_MOTION;

                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
                    return OnEvent(evt_obj);

                if (evt_obj.m_nCommand == EVENT_TYPE.ON_ADD && CommUtil.GetModelType() == MODEL_TYPE.FMS) {
                    if (pDBUpdateInfo.request_uid != null) {
                        BaseUnit CHinfo = m_DataCenter.GetChannel(new Guid(pDBUpdateInfo.request_uid));

                        if (CHinfo != null && CHinfo is TransactionServer) {
                            LogManager.OutputDebugString(1, this, string.Format("TS channel added ({0})", pDBUpdateInfo.uid), SUB_LOG_TYPE.COMM);
                        } else {
                            return 0;
                        }
                    } else {
                        return 0;
                    }
                }


                Sensor sensor_info = null;

                ChannelStubModel stubModel = new ChannelStubModel();
                int res = m_WebSrvManager.GET_CHANNEL(nSMKey, new Guid(pDBUpdateInfo.uid), ref stubModel);
                if (res != (int)HTTP_STATUS_CODE.OK) {
                    LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : Info Loading fail...!!!", SUB_LOG_TYPE.COMM);
                    return 0;
                }
                sensor_info = ObjConverter.convertSensor(stubModel);
                sensor_info.ParentUuid = new Guid(pDBUpdateInfo.parent_uid);

                evt_obj.m_lstData.Add(sensor_info);
            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_ALARM_IN) {
                // Alarm inputs follow the same pattern but dispatch directly instead of falling
                // through.
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_RELAY;

                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
                    return OnEvent(evt_obj);

                if (evt_obj.m_nCommand == EVENT_TYPE.ON_ADD && CommUtil.GetModelType() == MODEL_TYPE.FMS) {
                    if (pDBUpdateInfo.request_uid != null) {
                        BaseUnit CHinfo = m_DataCenter.GetChannel(new Guid(pDBUpdateInfo.request_uid));

                        if (CHinfo != null && CHinfo is TransactionServer) {
                            LogManager.OutputDebugString(1, this, string.Format("TS channel added ({0})", pDBUpdateInfo.uid), SUB_LOG_TYPE.COMM);
                        } else {
                            return 0;
                        }
                    } else {
                        return 0;
                    }
                }


                Relay relay_info = null;

                ChannelStubModel stubModel = new ChannelStubModel();
                int res = m_WebSrvManager.GET_CHANNEL(nSMKey, new Guid(pDBUpdateInfo.uid), ref stubModel);
                if (res != (int)HTTP_STATUS_CODE.OK) {
                    LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : AlarmIn Info Loading fail...!!!", SUB_LOG_TYPE.COMM);
                    return 0;
                }
                relay_info = ObjConverter.convertRelay(stubModel);
                relay_info.ParentUuid = new Guid(pDBUpdateInfo.parent_uid);

                evt_obj.m_lstData.Add(relay_info);

                return OnEvent(evt_obj);
            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_GISSERVER) {
                // GIS notices only set the sub-command. The inner dispatch needs LOCAL_NVR,
                // ON_UPDATE and a non-empty data list. When it does not fire, control still
                // reaches the final dispatch at the end of the method.
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_GIS;
                if (evt_obj.m_nCommand == EVENT_TYPE.ON_UPDATE) {
                    if (CommUtil.GetModelType() == MODEL_TYPE.LOCAL_NVR) {
                        if(evt_obj.m_lstData != null && evt_obj.m_lstData.Count > 0) {
                            return OnEvent(evt_obj);
                        }
                    }
                }
            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_EPOS) {
                // EPOS follows the camera pattern, except that FMS rejects every add with no
                // TransactionServer exception.
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_EPOS;

                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
                    return OnEvent(evt_obj);

                if (evt_obj.m_nCommand == EVENT_TYPE.ON_ADD && CommUtil.GetModelType() == MODEL_TYPE.FMS) {
                    return 0;
                }


                Epos epos_info = null;

                ChannelStubModel stubModel = new ChannelStubModel();
                int res = m_WebSrvManager.GET_CHANNEL(nSMKey, new Guid(pDBUpdateInfo.uid), ref stubModel);
                if (res != (int)HTTP_STATUS_CODE.OK) {
                    LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : Epos Info Loading fail...!!!", SUB_LOG_TYPE.COMM);
                    return 0;
                }
                epos_info = ObjConverter.convertEpos(stubModel);
                epos_info.ParentUuid = new Guid(pDBUpdateInfo.parent_uid);

                evt_obj.m_lstData.Add(epos_info);

                if (CommUtil.GetModelType() == MODEL_TYPE.FMS && (epos_info.Capability & DEF_CAP.DEF_CAP_GHOST_CHANNEL) == DEF_CAP.DEF_CAP_GHOST_CHANNEL) {
                    IList<SiteTable> lstSiteTable = m_DataCenter.GetAllSiteTable();
                    foreach (SiteTable sitetable in lstSiteTable) {
                        sitetable.DeleteNode(epos_info.Uuid);
                    }
                }

                return OnEvent(evt_obj);

            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_LAYOUT) {
                
                // On LOCAL_NVR, a non-delete change to a VMC layout becomes ON_VMC_NOTI_CHANGED
                // without a sub-command or data. IsLayoutForVMC is evaluated before the model
                // test, so the query runs on every model.
                if (evt_obj.m_nCommand != EVENT_TYPE.ON_DEL) {
                    if (m_WebSrvManager.IsLayoutForVMC(new Guid(pDBUpdateInfo.uid)) && CommUtil.GetModelType() == MODEL_TYPE.LOCAL_NVR) {
                        evt_obj.m_nCommand = EVENT_TYPE.ON_VMC_NOTI_CHANGED;
                        return OnEvent(evt_obj);
                    }
                }

                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_LAYOUT;
                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
                    return OnEvent(evt_obj);

                // Layout adds are ignored, and updates are only loaded on LOCAL_NVR and VMD.
                if (evt_obj.m_nCommand == EVENT_TYPE.ON_ADD)
                    return 0;

                if (evt_obj.m_nCommand == EVENT_TYPE.ON_UPDATE && (CommUtil.GetModelType() != MODEL_TYPE.LOCAL_NVR && CommUtil.GetModelType() != MODEL_TYPE.VMD))
                    return 0;

                List<BaseObj> lstLayoutInfo = null;
                Layout layout_info = null;

                // SelectLayout is given parent_uid and uid, and only its first entry is used.
                lstLayoutInfo = m_WebSrvManager.SelectLayout(nSMKey, new Guid(pDBUpdateInfo.parent_uid), new Guid(pDBUpdateInfo.uid));

                if (lstLayoutInfo != null) {
                    layout_info = (Layout)lstLayoutInfo[0];

                    // Fisheye and porcelain layouts also get their map data loaded into
                    // layout_info before it is sent.
                    if ((layout_info.m_nScreenMode == SCREEN_MODE.FISHEYE1) || (layout_info.m_nScreenMode == SCREEN_MODE.FISHEYE2) || (layout_info.m_nScreenMode == SCREEN_MODE.PORCELAIN)) {
                        m_WebSrvManager.SelectMapInfo(nSMKey, layout_info, true);
                    }
                }

                if (layout_info == null) {
                    LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : Layout Info Loading fail...!!!", SUB_LOG_TYPE.COMM);
                    return 0;
                }

                evt_obj.m_lstData.Add(layout_info);
            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_EMAIL) {
                // Email objects are ignored on LOCAL_NVR and VMD.
                if (CommUtil.GetModelType() == MODEL_TYPE.LOCAL_NVR || CommUtil.GetModelType() == MODEL_TYPE.VMD) {
                    return 0;
                }
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_EMAIL;
                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
                    return OnEvent(evt_obj);

                Email email_info = (Email)m_WebSrvManager.SelectUnit(nSMKey, new Guid(pDBUpdateInfo.uid), typeof(Email));
                if (email_info == null) {
                    LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : Email Info Loading fail...!!!", SUB_LOG_TYPE.COMM);
                    return 0;
                }

                evt_obj.m_lstData.Add(email_info);
            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_EVENT_ACTION) {
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_ACTION;

                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
                    return OnEvent(evt_obj);

                List<BaseObj> lstEventActionTable = m_WebSrvManager.SelectEventActionTable(nSMKey, new Guid(pDBUpdateInfo.uid));
                if (lstEventActionTable == null) {
                    LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : EventActionTable Info Loading fail...!!!", SUB_LOG_TYPE.COMM);
                    return 0;
                }

                // Each entry is cast to EventActionTable by the foreach, so an entry of any other
                // type throws InvalidCastException.
                foreach (CommonLib.Channels.EventActionTable item in lstEventActionTable) {
                    evt_obj.m_lstData.Add(item);
                }
            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_SCHEDULE) {
                // Schedules are ignored on LOCAL_NVR and VMD. On other models only adds and
                // updates fetch data, so a delete reaches the final dispatch with an empty list.
                if (CommUtil.GetModelType() == MODEL_TYPE.LOCAL_NVR || CommUtil.GetModelType() == MODEL_TYPE.VMD)
                    return 0;
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_SCHEDULE;

                if (evt_obj.m_nCommand == EVENT_TYPE.ON_UPDATE || evt_obj.m_nCommand == EVENT_TYPE.ON_ADD) {
                    List<BaseObj> lstScheduleInfo = m_WebSrvManager.SelectScheduleList(nSMKey, new Guid(pDBUpdateInfo.uid));
                    if (lstScheduleInfo == null) {
                        return 0;
                    }

                    foreach (BaseObj item in lstScheduleInfo) {
                        evt_obj.m_lstData.Add(item);
                    }
                }
            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_EVENT_TYPE) {
                if (CommUtil.GetModelType() != MODEL_TYPE.LOCAL_NVR && CommUtil.GetModelType() != MODEL_TYPE.VMD) {
                    return 0;
                }
                //로컬 NVR, VMD만 받음
                if (m_LogInUser.m_nLogInSMKey != nSMKey) {
                    // Notices from any server session other than the one in
                    // m_LogInUser.m_nLogInSMKey are dropped.
                    return 0;
                }

                if (evt_obj.m_nCommand == EVENT_TYPE.ON_UPDATE) {
                    // For this uid_type the uid is not a Guid. An update reloads the whole
                    // event-type list regardless of uid and wraps it in one EventTable.
                    evt_obj.m_nCommand = EVENT_TYPE.ON_SELECT_EVENT_TYPE_LIST;

                    List<EventInfo> lstEventTable = new List<EventInfo>();
                    lstEventTable = m_WebSrvManager.SelectEventTypeList(nSMKey);
                    if (lstEventTable != null)
                    {
                        EventTable event_table = new EventTable();
                        for(int i = 0; i < lstEventTable.Count; i++)
                        {
                            EventInfo item = lstEventTable[i];
                            event_table.Add(item);
                        }

                        evt_obj.m_lstData.Add(event_table);
                    }
                }
                else if (evt_obj.m_nCommand == EVENT_TYPE.ON_ADD) {
                    evt_obj.m_nCommand = EVENT_TYPE.ON_SELECT_EVENT_TYPE;

                    List<EventInfo> lstEventType = new List<EventInfo>();

                    // For an add, the uid is parsed as an unsigned number; for example, "12"
                    // selects event type 12. uint.Parse throws on a non-numeric uid, and this call
                    // is outside the method's try block.
                    lstEventType = m_WebSrvManager.SelectEventType(nSMKey, uint.Parse(pDBUpdateInfo.uid));
                    if (lstEventType != null)
                    {
                        EventTable event_table = new EventTable();
                        for (int i = 0; i < lstEventType.Count; i++)
                        {
                            EventInfo item = lstEventType[i];
                            event_table.Add(item);
                        }

                        evt_obj.m_lstData.Add(event_table);
                    }
                }
                else if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
                {
                    // A delete sends an EventTable holding one EventInfo, whose m_nLogType is the
                    // uid parsed as an int.
                    evt_obj.m_nCommand = EVENT_TYPE.ON_SELECT_SUB_LOG_TYPE_INFO;
                    EventTable event_table = new EventTable();
                    EventInfo EvntInfo = new EventInfo();
                    EvntInfo.m_nLogType = (LOG_TYPE)int.Parse(pDBUpdateInfo.uid);
                    event_table.Add(EvntInfo);

                    evt_obj.m_lstData.Add(event_table);
                }
            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_USER_GROUP) {
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_USER_GROUP;
                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL) {
                    // On a VMD, deleting the user group the VMD runs under becomes an ON_STATUS
                    // event for the VMD with VMD_USERGROUP_IS_INVALID. Other deletes go out as
                    // ordinary ON_DEL events.
                    if (CommUtil.GetModelType() == MODEL_TYPE.VMD && evt_obj.m_Uuid == m_VMDInfo.m_UserGroupUuid) {
                        EventObj userGroupDel = new EventObj();
                        userGroupDel.m_nCommand = EVENT_TYPE.ON_STATUS;
                        userGroupDel.m_Uuid = m_VMDInfo.Uuid;
                        userGroupDel.m_nParam = (uint)PARAM_TYPE.TO_LOCAL;
                        userGroupDel.m_nResCode = CommonLib.RES_CODE.VMD_USERGROUP_IS_INVALID;
                        return OnEvent(userGroupDel);
                    }
                    return OnEvent(evt_obj);
                }else if (CommUtil.GetModelType() == MODEL_TYPE.LOCAL_NVR || CommUtil.GetModelType() == MODEL_TYPE.VMD) {
                    // LOCAL_NVR and VMD only reload a group the current login uses: either
                    // m_LogInUserGroup or the login group of any entry in
                    // m_LogInUser.m_lstServerInfo. The comparison is on Guid.ToString() output, so
                    // uid must use its lowercase hyphenated form to match. Adds on these models
                    // reach the final dispatch without data.
                    if (evt_obj.m_nCommand == EVENT_TYPE.ON_UPDATE) {
                        bool bUserGroupCheck = false;
                        if (m_LogInUser.m_lstServerInfo != null)
                        {
                            bUserGroupCheck = false;
                            for (var ti = 0; ti < m_LogInUser.m_lstServerInfo.Count; ti++)
                            {
                                if (pDBUpdateInfo.uid == m_LogInUser.m_lstServerInfo[ti].m_LogInUserGroup.Uuid.ToString())
                                {
                                    bUserGroupCheck = true;
                                    break;
                                }
                            }
                        }

                        if ((pDBUpdateInfo.uid != m_LogInUserGroup.Uuid.ToString()) && (bUserGroupCheck == false)) {
                            return 0;
                        }
                        UserGroup user_group = (UserGroup)m_WebSrvManager.SelectUnit(nSMKey, new Guid(pDBUpdateInfo.uid), typeof(UserGroup));
                        if (user_group == null) {
                            LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : UserGroup Info Loading fail...!!!", SUB_LOG_TYPE.COMM);
                            return 0;
                        }
                        evt_obj.m_lstData.Add(user_group);
                    }
                } else {
                    // Other models load the group for any add or update.
                    UserGroup user_group = (UserGroup)m_WebSrvManager.SelectUnit(nSMKey, new Guid(pDBUpdateInfo.uid), typeof(UserGroup));

                    if (user_group == null) {
                        LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : UserGroup Info Loading fail...!!!", SUB_LOG_TYPE.COMM);
                        return 0;
                    }

                    evt_obj.m_lstData.Add(user_group);
                }
            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_USER) {

                // On LOCAL_NVR only changes to the logged-in user matter, and VMD ignores user
                // notices altogether.
                if ((CommUtil.GetModelType() == MODEL_TYPE.LOCAL_NVR) && (pDBUpdateInfo.uid != m_nLogInUserUID.ToString())) {
                    return 0;
                }

                if (CommUtil.GetModelType() == MODEL_TYPE.VMD) {
                    return 0;
                }

                // For the logged-in user on LOCAL_NVR, the notice never loads data. In LOGINFO
                // status it closes the UI lock dialog, when UNLOADED it is ignored, and otherwise
                // it raises an ON_STATUS event with VMD_USERGROUP_IS_INVALID.
                if (CommUtil.GetModelType() == MODEL_TYPE.LOCAL_NVR ) {
                    
                    if (m_nStatus == SERVICE_STATUS.LOGINFO) {
                        m_LogInFunc.ExitUILockDlg();
                        return 0;
                    }else if(m_nStatus == SERVICE_STATUS.UNLOADED){
                        return 0;
                    }

                    EventObj userUpdate = new EventObj();
                    userUpdate.m_nCommand = EVENT_TYPE.ON_STATUS;
                    userUpdate.m_Uuid = new Guid(pDBUpdateInfo.uid);
                    userUpdate.m_nParam = (uint)PARAM_TYPE.TO_LOCAL;
                    userUpdate.m_nResCode = CommonLib.RES_CODE.VMD_USERGROUP_IS_INVALID;
                    return OnEvent(userUpdate);

                }

                // Only models other than LOCAL_NVR and VMD reach this point.
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_USER;
                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
                    return OnEvent(evt_obj);

                User user_info = (User)m_WebSrvManager.SelectUnit(nSMKey, new Guid(pDBUpdateInfo.uid), typeof(User));

                if (user_info == null) {
                    LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : User Info Loading fail...!!!", SUB_LOG_TYPE.COMM);
                    return 0;
                }
                // Any loaded user replaces m_LogInUser under m_lockSMInfo, and its login key is
                // set to nSMKey. If Copy throws, the exception is swallowed, m_LogInUser keeps its
                // previous value and the lock is still released.
                try {
                    Monitor.Enter(m_lockSMInfo);
                    m_LogInUser = user_info.Copy();
                    m_LogInUser.m_nLogInSMKey = nSMKey;
                } catch (Exception ) {
                } finally {
                    Monitor.Exit(m_lockSMInfo);
                }
               
                evt_obj.m_lstData.Add(user_info);
            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_RECORDER) {
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_RECORDER;

                // Recorder deletes on LOCAL_NVR and VMD are handed to DeleteRecorderNotify and
                // send no event from here. Other models get an ON_DEL event.
                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL) {
                    if (CommUtil.GetModelType() == MODEL_TYPE.LOCAL_NVR || CommUtil.GetModelType() == MODEL_TYPE.VMD) {
                        DeleteRecorderNotify(nSMKey, new Guid(pDBUpdateInfo.uid));
                        return 0;
                    }
                    return OnEvent(evt_obj);
                }

                // LOCAL_NVR and VMD ignore recorder adds. FMS loads the recorder with its devices
                // and, when the first entry is a Recorder, accepts it only as an MG-type recorder,
                // which it reparents under parent_uid. A first entry of any other type is passed
                // on unchanged. Other models drop the add.
                if (evt_obj.m_nCommand == EVENT_TYPE.ON_ADD) {
                    //SMART_M_SERVER, FMS, VMG는 로컬 DB 에 대한, 정보가 없으므로, SM 으로 부터 정보를 얻어오도록 함
                    if (CommUtil.GetModelType() == MODEL_TYPE.LOCAL_NVR || CommUtil.GetModelType() == MODEL_TYPE.VMD) {
                        return 0;
                    }

                    if (CommUtil.GetModelType() == MODEL_TYPE.FMS) {
                        List<BaseObj> lstDeviceInfo = null;
                        lstDeviceInfo = m_WebSrvManager.SelectDeviceListInfo(nSMKey, new Guid(pDBUpdateInfo.uid));
                        if (lstDeviceInfo == null) {
                            LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : Device + Camera + Alarm Info Loading fail!!!", SUB_LOG_TYPE.COMM);
                            return 0;
                        }

                        if (lstDeviceInfo[0] is Recorder) {
                            Recorder recorder = (lstDeviceInfo[0] as Recorder);
                            if (recorder.RecorderType != RECORDER_TYPE.RECORDER_MG) {
                                return 0;
                            }
                            recorder.ParentUuid = new Guid(pDBUpdateInfo.parent_uid);
                        }

                        if (lstDeviceInfo != null) {
                            evt_obj.m_lstData.AddRange(lstDeviceInfo);
                        }

                        return OnEvent(evt_obj);
                    }
                    return 0;
                }

                // Recorder updates on FMS send the whole device list only when it is non-empty. An
                // empty list returns 0.
                if (CommUtil.GetModelType() == MODEL_TYPE.FMS) {
                    List<BaseObj> lstDeviceInfo = null;
                    lstDeviceInfo = m_WebSrvManager.SelectDeviceListInfo(nSMKey, new Guid(pDBUpdateInfo.uid));
                    if (lstDeviceInfo == null) {
                        LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : Device + Camera + Alarm Info Loading fail!!!", SUB_LOG_TYPE.COMM);
                        return 0;
                    }

                    if (lstDeviceInfo != null && lstDeviceInfo.Count > 0) {
                        Recorder recorder_temp = (Recorder)lstDeviceInfo[0];
                        evt_obj.m_lstData.AddRange(lstDeviceInfo);

                        return OnEvent(evt_obj);
                    }
                    return 0;
                }

                // Any other model sends the recorder update with the whole device list.
                List<BaseObj> dev_list = null;
                dev_list = m_WebSrvManager.SelectDeviceListInfo(nSMKey, new Guid(pDBUpdateInfo.uid));

                if (dev_list == null) {
                    LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : Device + Camera + Alarm Info Loading fail!!!", SUB_LOG_TYPE.COMM);
                    return 0;
                }
                if (dev_list != null) {
                    evt_obj.m_lstData.AddRange(dev_list);
                }

                return OnEvent(evt_obj);

            }
            else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_VMG) {

                // SVM VMD Server 수정사항 알림
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_SVM_SERVER;
                // When a VMD's own parent VMG is deleted, the VMD receives an ON_STATUS event with
                // VMD_USERGROUP_IS_INVALID instead of the ordinary ON_DEL.
                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL) {
                    if (CommUtil.GetModelType() == MODEL_TYPE.VMD && m_VMDInfo.ParentUuid == new Guid(pDBUpdateInfo.uid)) {
                        EventObj userDel = new EventObj();
                        userDel.m_nCommand = EVENT_TYPE.ON_STATUS;
                        userDel.m_Uuid = m_VMDInfo.Uuid;
                        userDel.m_nParam = (uint)PARAM_TYPE.TO_LOCAL;
                        userDel.m_nResCode = CommonLib.RES_CODE.VMD_USERGROUP_IS_INVALID;

                        return OnEvent(userDel);
                    }
                    return OnEvent(evt_obj);
                }

                // A non-delete change to the VMD's parent VMG is refetched through DEFAULT_SM_KEY
                // and returned to the origin as ON_UPDATE. The object is converted and sent even
                // when GET_SERVER fails; only the MM_SERVICE_PORT_INVALID result code reports the
                // failure. For any other VMG, evt_obj reaches the final dispatch with no data.
                if( CommUtil.GetModelType() == MODEL_TYPE.VMD && m_VMDInfo.ParentUuid == new Guid(pDBUpdateInfo.uid)) {
                    ComponentStubModel stubModel = new ComponentStubModel();
                    int res = m_WebSrvManager.GET_SERVER(DEFAULT_SM_KEY, new Guid( pDBUpdateInfo.uid), ref stubModel);
                    Vmg vmgInfo = ObjConverter.ConvertStubModelToVmg(stubModel);
                    evt_obj.m_nResCode = (res == (int)HTTP_STATUS_CODE.OK) ? RES_CODE.SUCCESS : RES_CODE.MM_SERVICE_PORT_INVALID;
                    evt_obj.m_lstData.Add(vmgInfo);
                    evt_obj.m_nCommand = EVENT_TYPE.ON_UPDATE;
                    evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_SVM_SERVER;
                    evt_obj.m_nParam = (uint)PARAM_TYPE.RETURN_EVENT_TO_ORIGIN;
                }

            }
            else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_USER_SYSTEM ) {
               
                //SVM VMD Server 수정사항 알림
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_SVM_USER_SYSTEM;
                // Only a delete of the VMD's own login system becomes an ON_STATUS event. Every
                // other notice, deletes included, reloads the decoder list for the uid and falls
                // through to the final dispatch.
                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL && CommUtil.GetModelType() == MODEL_TYPE.VMD && m_LogInVMDUuid == new Guid(pDBUpdateInfo.uid)) {
                    EventObj userSystemDel = new EventObj();
                    userSystemDel.m_nCommand = EVENT_TYPE.ON_STATUS;
                    userSystemDel.m_Uuid = new Guid(pDBUpdateInfo.uid);
                    userSystemDel.m_nParam = (uint)PARAM_TYPE.TO_LOCAL;
                    userSystemDel.m_nResCode = CommonLib.RES_CODE.VMD_USERGROUP_IS_INVALID;
                    return OnEvent(userSystemDel);
                }

                List<BaseObj> usersystemList = null;
                usersystemList = m_WebSrvManager.GetSVMDecoderList(DEFAULT_SM_KEY, "total", new Guid(pDBUpdateInfo.uid));
                
                if (usersystemList == null) {
                    return 0;
                }
                if (usersystemList != null) {
                    foreach (BaseObj item in usersystemList) {
                        evt_obj.m_lstData.Add(item);
                    }
                }
            }else if(pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_SVM_WALL) {
                // Walls are ignored on FMS. The wall layouts, sequences and spots below have no
                // model filter.
                if (CommUtil.GetModelType() == MODEL_TYPE.FMS) {
                    return 0;
                }
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_WALL;
                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
                    return OnEvent(evt_obj);

                List<BaseObj> lstWallInfo = null;
                lstWallInfo = m_WebSrvManager.GetWallList("total", new Guid(pDBUpdateInfo.uid));

                if (lstWallInfo == null) {
                    return 0;
                }
                if (lstWallInfo != null) {
                    foreach (BaseObj item in lstWallInfo) {
                        evt_obj.m_lstData.Add(item);
                    }
                }
            }else if(pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_SVM_WALLLAYOUT) {
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_WALL_LAYOUT;
                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
                    return OnEvent(evt_obj);

                List<BaseObj> lstWallLayoutInfo = null;
                // Wall child objects are looked up by parent_uid plus uid, so parent_uid must be a
                // valid Guid for adds and updates. A null list drops the notice.
                lstWallLayoutInfo = m_WebSrvManager.GetWallLayoutList("total",new Guid(pDBUpdateInfo.parent_uid), new Guid(pDBUpdateInfo.uid));

                if (lstWallLayoutInfo == null)
                {
                    return 0;
                }
                if (lstWallLayoutInfo != null)
                {
                    foreach (BaseObj item in lstWallLayoutInfo)
                    {
                        evt_obj.m_lstData.Add(item);
                    }
                }

            }else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_SVM_WALLLAYOUTSEQ) {
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_WALL_LAYOUT_SEQ;
                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
                    return OnEvent(evt_obj);

                List<BaseObj> lstWallLayoutSeqInfo = null;
                lstWallLayoutSeqInfo = m_WebSrvManager.GetWallLayoutSeqList("total", new Guid(pDBUpdateInfo.parent_uid), new Guid(pDBUpdateInfo.uid));

                if (lstWallLayoutSeqInfo == null)
                {
                    return 0;
                }
                if (lstWallLayoutSeqInfo != null)
                {
                    foreach (BaseObj item in lstWallLayoutSeqInfo)
                    {
                        evt_obj.m_lstData.Add(item);
                    }
                }

            }else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_SVM_WALLSPOT) {
                evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_WALL_SPOT;
                if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
                    return OnEvent(evt_obj);

                List<BaseObj> lstWallSpotInfo = null;
                lstWallSpotInfo = m_WebSrvManager.GetWallSpotList("total", new Guid(pDBUpdateInfo.parent_uid), new Guid(pDBUpdateInfo.uid));

                if (lstWallSpotInfo == null)
                {
                    return 0;
                }
                if (lstWallSpotInfo != null)
                {
                    foreach (BaseObj item in lstWallSpotInfo)
                    {
                        evt_obj.m_lstData.Add(item);
                    }
                }


            }
            else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_SVM_MONITORSEQ)
            { evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_MONITOR_SEQ;
    // Monitor sequences, tile spots and monitor spots use the same delete-or-reload pattern as the
    // wall branches.
    if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
        return OnEvent(evt_obj);

    List<BaseObj> lstMonitorSeqInfo = null;
    lstMonitorSeqInfo = m_WebSrvManager.GetMonitorSeqList("total",new Guid(pDBUpdateInfo.parent_uid), new Guid(pDBUpdateInfo.uid));

    if (lstMonitorSeqInfo == null)
    {
        return 0;
    }
    if (lstMonitorSeqInfo != null)
    {
        foreach (BaseObj item in lstMonitorSeqInfo)
        {
            evt_obj.m_lstData.Add(item);
        }
    }

}
else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_SVM_WALLTILESPOT)
{ evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_TILE_SPOT;
    if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
        return OnEvent(evt_obj);

    List<BaseObj> lstWTileSpotInfo = null;
    lstWTileSpotInfo = m_WebSrvManager.GetTileSpotList("total", new Guid(pDBUpdateInfo.parent_uid),new Guid(pDBUpdateInfo.uid));

    if (lstWTileSpotInfo == null)
    {
        return 0;
    }
    if (lstWTileSpotInfo != null)
    {
        foreach (BaseObj item in lstWTileSpotInfo)
        {
            evt_obj.m_lstData.Add(item);
        }
    }


}
else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_SVM_MONITORSPOT) {
    evt_obj.m_nSubCommand = SUB_EVENT_TYPE.EVENT_MONITOR_SPOT;
    if (evt_obj.m_nCommand == EVENT_TYPE.ON_DEL)
        return OnEvent(evt_obj);

    List<BaseObj> lstMonitorSpotInfo = null;
    lstMonitorSpotInfo = m_WebSrvManager.GetMonitorSpotList("total", new Guid(pDBUpdateInfo.parent_uid), new Guid(pDBUpdateInfo.uid));

    if (lstMonitorSpotInfo == null) {
        return 0;
    }
    if (lstMonitorSpotInfo != null) {
        foreach (BaseObj item in lstMonitorSpotInfo) {
            evt_obj.m_lstData.Add(item);
        }
    }
}
else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_MQ_CH_LIVE_VIDEO) {
                // MQ channel entities are loaded with SelectEntity, whose success value is
                // RES_CODE.SUCCESS rather than HTTP OK. They are dispatched with the command
                // chosen from the operation. Deletes also go through the fetch, so a failed fetch
                // drops a delete too.
                EntityStubModel stubModel = new EntityStubModel();
                Guid liveUuid = new Guid(pDBUpdateInfo.uid);
                int res = m_WebSrvManager.SelectEntity(nSMKey, liveUuid, ref stubModel);
                if (res != (int)RES_CODE.SUCCESS) {
                    LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : Live Video Entity  Loading fail...!!!", SUB_LOG_TYPE.COMM);
                    return 0;
                }
                LiveVideoEntity entity = ObjConverter.convertLiveVideoEntity(stubModel);
                evt_obj.m_lstData.Add(entity);
                return OnEvent(evt_obj);
            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_MQ_CH_PLAYBACK_VIDEO) {
                EntityStubModel stubModel = new EntityStubModel();
                Guid playUuid = new Guid(pDBUpdateInfo.uid);
                int res = m_WebSrvManager.SelectEntity(nSMKey, playUuid, ref stubModel);
                if (res != (int)RES_CODE.SUCCESS) {
                    LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : Playback Video Entity  Loading fail...!!!", SUB_LOG_TYPE.COMM);
                    return 0;
                }
                PlaybackVideoEntity entity = ObjConverter.convertPlaybackVideoEntity(stubModel);
                evt_obj.m_lstData.Add(entity);
                return OnEvent(evt_obj);
            } else if (pDBUpdateInfo.uid_type == (int)UID_TYPE.UID_MQ_CH_SPEAKER) {
                EntityStubModel stubModel = new EntityStubModel();
                Guid talkUuid = new Guid(pDBUpdateInfo.uid);
                int res = m_WebSrvManager.SelectEntity(nSMKey, talkUuid, ref stubModel);
                if (res != (int)RES_CODE.SUCCESS) {
                    LogManager.OutputDebugString(LogManager.MT_ERROR, this, "MESSAGE : Talk Entity  Loading fail...!!!", SUB_LOG_TYPE.COMM);
                    return 0;
                }
                TalkEntity entity = ObjConverter.convertTalkEntity(stubModel);
                evt_obj.m_lstData.Add(entity);
                return OnEvent(evt_obj);
            } else {
                // Unknown uid types are ignored.
                return 0;
            }

            // Branches that filled evt_obj without returning are dispatched here, so the command,
            // sub-command and data all come from the steps above.
            if (evt_obj != null)
                return OnEvent(evt_obj);

            return 0;
        }
    }
}
