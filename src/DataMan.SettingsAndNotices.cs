/*
 * Serves DataMan's settings, notice and event requests and turns server notices into client
 * events. Each Req_ method takes its input from the first item of ReqObj.m_lstData and calls
 * m_WebSrvManager. It then writes the result code, and sometimes the reply data, back into the
 * same RequestObj, and most of them finish through OnResponse or OnResponseEx. Each Notify method
 * filters an incoming notice and wraps what remains in an EventObj. That event goes either to the
 * EVENT_MANAGER input sink or to OnEvent. Shared state ties the two sides together:
 * m_LogInUser.m_nLogInSMKey is both the key for server calls and the filter for notices,
 * Status/m_nStatus can silence notices, and the SSL certificate name and expiry are cached in
 * fields.
 */
using CommonLib;
using CommonLib.Channels;
using CommonLib.Control;
using CommonLib.IManager;
using LogLib;
using System;
using System.Collections.Generic;
using WebServiceStubDll;

namespace DllDataMan
{
    public partial class DataMan : BaseMan
    {
        #region REQUEST 요청 관련 함수

        /// <summary>
        /// The entity named by the first item's Uuid is looked up under DEFAULT_SM_KEY. On success
        /// the request list is replaced by exactly one entity: the converted one, or the original
        /// item if conversion gives an empty list. On failure the list stays as it came and only
        /// m_nResCode is set. An empty list does nothing. The method returns 0 on every path and
        /// raises no response, so callers read the outcome from ReqObj.
        /// </summary>
        public int Req_GetEntity(ref RequestObj ReqObj)
        {
            if (ReqObj.m_lstData.Count > 0)
            {
                EntityStubModel model = new EntityStubModel();

                // The first item is expected to be a BaseEntity; the as-cast yields null for any
                // other type.
                BaseEntity ent = ReqObj.m_lstData[0] as BaseEntity;

                int res = m_WebSrvManager.SelectEntity(DEFAULT_SM_KEY, ent.Uuid, ref model);

                if (res == (int)RES_CODE.SUCCESS)
                {
                    // The converter works on lists, so the single model is wrapped in a
                    // one-element list and the first result is taken.
                    List<BaseEntity> list = ObjConverter.ConvertEntityList(new List<WebServiceStubDll.EntityStubModel> { model });

                    if (list.Count > 0)
                    {
                        ent = list[0];
                    }
                    
                    // Clearing before adding leaves the reply list holding exactly the one entity.
                    ReqObj.m_lstData.Clear();
                    ReqObj.m_lstData.Add(ent);
                }
                else
                {
                    ReqObj.m_nResCode = (RES_CODE)res;
                }

            }
            return 0;
        }

        /// <summary>
        /// The first item must be a LogQuery. Its backup path and file name are passed to
        /// FileDownload as a Log_FILE with an empty last argument, and the download code becomes
        /// the response code.
        /// </summary>
        public int Req_LogBackup(ref RequestObj ReqObj)
        {
            LogQuery query = (LogQuery)ReqObj.m_lstData[0];
            int nRes = m_WebSrvManager.FileDownload(query.m_strLogBackupFilePath, query.m_strLogBackupFileName, FILE_TYPE.Log_FILE, "");
            ReqObj.m_nResCode = (RES_CODE)nRes;

            return OnResponse(ReqObj);
        }

        /// <summary>
        /// Copy() is taken before m_nResCode is overwritten below, so m_ImportReqObj is built from
        /// the request as it arrived. The import result is sent through OnResponseEx, not
        /// OnResponse.
        /// </summary>
        public int Req_ConfigImport(ref RequestObj ReqObj)
        {
            m_ImportReqObj = ReqObj.Copy();

            CfgImport cfginfo = (CfgImport)ReqObj.m_lstData[0];
            
            ReqObj.m_nResCode = (RES_CODE)m_WebSrvManager.DBImportExecute(cfginfo.m_strFileName);
                       
            return OnResponseEx(ReqObj);
        }

        /// <summary>
        /// Same shape as the import: the copy goes into m_ExportReqObj before the export code is
        /// written, and the reply uses OnResponseEx.
        /// </summary>
        public int Req_ConfigExport(ref RequestObj ReqObj)
        {
            m_ExportReqObj = ReqObj.Copy();

            CfgExport cfginfo = (CfgExport)ReqObj.m_lstData[0];
            
            ReqObj.m_nResCode = (RES_CODE)m_WebSrvManager.DBExportExecute(cfginfo.m_strFileName);
            
            return OnResponseEx(ReqObj);
        }

        public int Req_LightControl(ref RequestObj ReqObj)
        {
            AlarmOutCtrl AlarmInfo = (AlarmOutCtrl)ReqObj.m_lstData[0];
            
            // Only a status of 0 means off; any other value, for example 1 or -1, turns the light
            // on.
            bool onOff = AlarmInfo.m_nStatus == 0 ? false : true;

            ReqObj.m_nResCode = (RES_CODE)m_WebSrvManager.LightControl(onOff, AlarmInfo.Uuid);

            return OnResponseEx(ReqObj);
        }

        #endregion REQUEST 요청 관련 함수

        #region EVENT 통보 관련 함수

        /// <summary>
        /// Notices for any SM key other than the logged-in one are ignored. Only the five listed
        /// error codes lead to a stop. The first such notice sets ABNORMAL_STOP, shows a warning
        /// and raises SERVICE_STOP. Later notices hit the status guard and return, so the dialog
        /// and the event happen once per stop. SUCCESS is returned in every case.
        /// </summary>
        public int NotifyMGMTDisconnect(Guid nSMKey, int nErrMsg)
        {
            //확인작업
            if (m_LogInUser.m_nLogInSMKey != nSMKey)
            {
                return (int)RES_CODE.SUCCESS;
            }


            if (nErrMsg == (int)RES_CODE.GWSM_ERR_MGMT || nErrMsg == (int)RES_CODE.GSM_SEND_HEARTBEAT_FAIL || 
                nErrMsg == (int)RES_CODE.GSM_SEND_HEARTBEAT_FAIL_RETRY  || nErrMsg == (int)RES_CODE.CHANNEL_ERR_MSG || 
                nErrMsg == (int)RES_CODE.CHANNEL_NOT_CONNECTED)
            {
                if (Status == SERVICE_STATUS.SERVICE_ABNORMAL_STOP)
                {
                    return (int)RES_CODE.SUCCESS;
                }

                LogManager.OutputDebugString(LOG_LEVEL.INFO, this, string.Format("####[NotifyMGMTDisconnect] ERR_CODE : {0}", nErrMsg));

                {
                    // Status is set before the modal dialog, which blocks this call until it is
                    // dismissed. Setting it first makes the guard above apply to any later notice,
                    // even while the dialog is open.
                    Status = SERVICE_STATUS.SERVICE_ABNORMAL_STOP;

                    CommonMessageForms.OneBtnForm CMBox = new CommonMessageForms.OneBtnForm(Language.GetInstance().GetText("IDS_CMS_WARNING"), CommonMessageForms.MSG_IMAGE_TYPE.Warning);
                    CMBox.MessageText = Language.GetInstance().GetText("IDS_CMS_MSG_HEARTBEAT_FAIL1") + "\n" + Language.GetInstance().GetText("IDS_CMS_MSG_HEARTBEAT_FAIL2") + "(SM)";
                    CMBox.TopMost = true;
                    CMBox.ShowDialog();
                }

                {
                    // SERVICE_STOP goes through this class's own OnEvent, and only after the
                    // dialog closes.
                    EventObj curEvt = new EventObj();
                    curEvt.m_nCommand = EVENT_TYPE.SERVICE_STOP;
                    OnEvent(curEvt);
                }
            }

            return (int)RES_CODE.SUCCESS;
        }

        /// <summary>
        /// nSMKey is not checked here. The authority info becomes a VIEW_CHANGE_PTZ_AUTHORITY view
        /// event for the event manager. If no EVENT_MANAGER sink is registered, the notice is
        /// dropped and SUCCESS is still returned.
        /// </summary>
        public int NotifyPTZAuthority(Guid nSMKey, PtzAuthority ptzAuthorityInfo)
        {
            EventObj evt = new EventObj();
            evt.m_nCommand = EVENT_TYPE.VIEW_SERVICE_EVENT;
            evt.m_nSubCommand = SUB_EVENT_TYPE.VIEW_CHANGE_PTZ_AUTHORITY;
            evt.m_lstData.Add(ptzAuthorityInfo);

            IManInputSink sink = GetInputSink(MAN_TYPE.EVENT_MANAGER);
            if (null != sink)
            {
                sink.OnEvent(evt);
            }

            return (int)RES_CODE.SUCCESS;
        }


        public int NotifyChangeMediagateway(Guid nSMKey, ChangeMediagatewayInfo cmgInfo)
        {
            // The log line reads ltDevice[0], so the notice must carry at least one device. The
            // event below carries the whole cmgInfo, not just that first device.
            LogManager.OutputDebugString(LOG_LEVEL.INFO, this, string.Format("MESSAGE :ChangeMediagateway UID : {0} , MG_UID :{1}, NEW MG_UID :{2}", cmgInfo.ltDevice[0].m_DeviceUuid, cmgInfo.ltDevice[0].m_OldMediagatewayUuid, cmgInfo.m_NewMediagatewayUuid));

            EventObj evt = new EventObj();
            evt.m_nCommand = EVENT_TYPE.STW_DEVICE_LOST_CONNECTION_REINIT;
            evt.m_lstData.Add(cmgInfo);

            IManInputSink sink = GetInputSink(MAN_TYPE.EVENT_MANAGER);
            if (null != sink)
            {
                sink.OnEvent(evt);
            }
            return (int)RES_CODE.SUCCESS;
        }

        /// <summary>
        /// A null action is dropped. Otherwise the action's Uuid is copied onto the event so it can
        /// be told apart without unwrapping m_lstData.
        /// </summary>
        public int NotifyActionMessage(Guid nSMKey, EventActionInfo actionInfo)
        {
            if (null == actionInfo)
            {
                return (int)RES_CODE.SUCCESS;
            }

            EventObj curEvt = new EventObj();
            curEvt.m_nCommand = EVENT_TYPE.EVENT_LOG_NOTI_IVS_FACE_RESULT;
            curEvt.m_Uuid = actionInfo.Uuid;
            curEvt.m_lstData.Add(actionInfo);

            IManInputSink sink = GetInputSink(MAN_TYPE.EVENT_MANAGER);
            if (null != sink)
            {
                sink.OnEvent(curEvt);
            }

            return (int)RES_CODE.SUCCESS;
        }

        /// <summary>
        /// Filters run in this order: a stopped or abnormally stopped service drops everything; the
        /// license/duplicate-login case is consumed; user message logs are filtered by sub type;
        /// and sub type 2 is dropped for all types. What survives becomes an EVENT_LOG_NOTI_LOG
        /// event with the log at m_lstData[0], which is sent to the EVENT_MANAGER sink.
        /// </summary>
        public int NotifyEventLog(Guid nSMKey, Log log)
        {
            if (m_nStatus == SERVICE_STATUS.SERVICE_ABNORMAL_STOP || m_nStatus == SERVICE_STATUS.SERVICE_STOP)
            {
                return (int)RES_CODE.SUCCESS;
            }

            EventObj e = new EventObj();

            // All four conditions must hold, including the notice's SM key matching the login.
            // When they do, the notice is consumed whatever the model, and only the ES model goes
            // on to start a forced logout.
            if (log.m_nType == Log.LOG_TYPE.LOG_TYPE_LICENSE && log.m_nStatus == (CONFIRM_STATUS)DB_NOTI_DEVICE_ACTIVE && log.m_nResCode == (RES_CODE)RG_EVENT_TYPE.EVENT_TYPE_LOG_USER_DUP_LOGIN && m_LogInUser.m_nLogInSMKey == nSMKey)
            {
                if (CommUtil.GetModelType() == MODEL_TYPE.ES)
                {
                    RequestObj ReqObj = new RequestObj((int)REQ_TYPE.Req_Connect_Check);
                    ReqObj.m_lstData.Add(log);
                    
                    // BeginInvoke runs Req_ForceLogOut on a thread-pool thread and returns at
                    // once. Completion is handled in OnAsyncForceLogOutResponse, so this notice
                    // handler never waits for the logout.
                    Dele_AsyncReq_LogOutFunc deleFunc = new Dele_AsyncReq_LogOutFunc(Req_ForceLogOut);
                    deleFunc.BeginInvoke(ReqObj, new AsyncCallback(OnAsyncForceLogOutResponse), null);
                }
                return (int)RES_CODE.SUCCESS;
            }

            // For user action and search messages, sub type 1 is dropped only when log.Uuid equals
            // m_nLogInUserUID; sub type 1 from any other Uuid passes on. Sub type 2 is dropped
            // here.
            if (log.m_nType == Log.LOG_TYPE.LOG_TYPE_ACTION_MSG_USER || log.m_nType == Log.LOG_TYPE.LOG_TYPE_SEARCH_MSG_USER)
            {
                if (log.m_nSubLogType == 1)
                {
                    if (m_nLogInUserUID == log.Uuid)
                    {
                        return (int)RES_CODE.SUCCESS;
                    }
                }
                else if (log.m_nSubLogType == 2)
                {
                    return (int)RES_CODE.SUCCESS;
                }
            }

            // This drops sub type 2 for every log type; for example, a log of any type with sub
            // type 2 returns here, while sub type 0 continues.
            if (log.m_nSubLogType == 2)
            {
                return (int)RES_CODE.SUCCESS;
            }

            e.m_nCommand = EVENT_TYPE.EVENT_LOG_NOTI_LOG;

            // The log type is also carried as an int in m_nParam, so receivers can branch without
            // casting the list item.
            e.m_nParam = (int)log.m_nType;
            
            e.m_Uuid = log.Uuid;
            e.m_ParentUuid = log.m_DeviceUuid;

            e.m_nLogID = log.m_nLogID;

            e.m_nStatus = log.m_nStatus;
            e.m_tEvent = log.m_tTime;
            e.m_tLocalEvent = log.m_tLocalTime;
            e.m_lstData.Add(log);

            // For fall-down detection, event-action results are appended after the log, so
            // m_lstData[0] stays the log and the extra items follow it. Their SM key is resolved
            // from log.Uuid through FindSMKey, not taken from nSMKey. A null result leaves only
            // the log.
            if (e.m_nStatus == CONFIRM_STATUS.CHANNEL_ANALYTICS_FALLDOWN_DETECTION)
            {
                e.m_nSubCommand = SUB_EVENT_TYPE.SUB_EVENT_FALLDOWN;
                e.m_nCommand = EVENT_TYPE.EVENT_LOG_NOTI_LOG;
                List<BaseObj> resultList = new List<BaseObj>();

                Guid nKey = FindSMKey(log.Uuid);
                resultList = m_WebSrvManager.GetEventAction(nKey, log);
                if (resultList != null)
                {
                    for (int i = 0; i < resultList.Count; i++) e.m_lstData.Add(resultList[i]);
                }
            }

            IManInputSink sink = GetInputSink(MAN_TYPE.EVENT_MANAGER);
            if (null != sink)
            {
                sink.OnEvent(e);
            }
            return (int)RES_CODE.SUCCESS;
        }

        #endregion EVENT 대응 함수


        #region 이벤트 설정 관련 함수

        /// <summary>
        /// Inserts each event in the table one by one. A null list returns SUCCESS without a
        /// response. A failed call's code is copied into ReqObj, and OnResponse is reached
        /// whatever each call returned.
        /// </summary>
        public int Req_InsertEventType(RequestObj ReqObj)
        {
            int nRes = (int)RES_CODE.SUCCESS;

            if (ReqObj.m_lstData == null)
            {
                return nRes;
            }
            // The EventTable is expected at index 0; a non-null list still needs at least one
            // item.
            EventTable EventTable = (EventTable)ReqObj.m_lstData[0];
            List<EventInfo> buffer = EventTable.GetList();

            foreach (var item in buffer)
            {
                // The foreach variable is read-only in C# and cannot be passed by ref, so it is
                // copied into a local first.
                EventInfo eventInfo = item;
                nRes = m_WebSrvManager.InsertEventType(ref eventInfo);
                // Only failures are recorded, and the last one wins: results SUCCESS, A, SUCCESS,
                // B leave B. A later success does not reset an earlier failure.
                if (nRes != (int)RES_CODE.SUCCESS)
                    ReqObj.m_nResCode = (RES_CODE)nRes;
            }

            return OnResponse(ReqObj);
        }

        /// <summary>
        /// Same loop as the insert, but each item is passed by value. Every row is attempted even
        /// after a failure, and the last failing code is kept.
        /// </summary>
        public int Req_UpdateEventType(RequestObj ReqObj)
        {
            int nRes = (int)RES_CODE.SUCCESS;
            
            if (ReqObj.m_lstData == null)
            {
                return nRes;
            }
            
            EventTable EventTable = (EventTable)ReqObj.m_lstData[0];
            List<EventInfo> buffer = EventTable.GetList();

            foreach (var item in buffer)
            {
                nRes = m_WebSrvManager.UpdateEventType(item);
                if (nRes != (int)RES_CODE.SUCCESS)
                    ReqObj.m_nResCode = (RES_CODE)nRes;
            }

            return OnResponse(ReqObj);
        }

        public int Req_DeleteEventType(RequestObj ReqObj)
        {
            int nRes = (int)RES_CODE.SUCCESS;
            if (ReqObj.m_lstData == null)
            {
                return nRes;
            }
            EventTable EventTable = (EventTable)ReqObj.m_lstData[0];
            List<EventInfo> buffer = EventTable.GetList();

            foreach (var item in buffer)
            {
                // Deletion is keyed only by each row's m_nLogType, converted to uint.
                nRes =  m_WebSrvManager.DeleteEventType((uint)item.m_nLogType);
                if (nRes != (int)RES_CODE.SUCCESS)
                    ReqObj.m_nResCode = (RES_CODE)nRes;
            }

            return OnResponse(ReqObj);
        }

        public int Req_UpdateEventTable(RequestObj ReqObj)
        {
            int nRes = (int)RES_CODE.SUCCESS;
            if (ReqObj.m_lstData == null)
            {
                return nRes;
            }
            EventTable EventTable = (EventTable)ReqObj.m_lstData[0];
            // The whole table goes in one call, and its code is copied even when it is SUCCESS.
            nRes = m_WebSrvManager.UpdateEventTable(EventTable);
            ReqObj.m_nResCode = (RES_CODE)nRes;
            
            return OnResponse(ReqObj);
        }

        /// <summary>
        /// Rows for the login SM key are fetched. On a non-null result the request list is replaced
        /// by one EventTable holding them, and an empty result gives an empty table with SUCCESS. A
        /// null result returns REQUEST_FAIL_FROM_SERVER, leaves the list and m_nResCode untouched,
        /// and raises no response, so callers go by the return value.
        /// </summary>
        public int Req_GetEventTable(ref RequestObj ReqObj)
        {
            List<EventInfo> _stEventList = new List<EventInfo>();
            Guid UUID = m_LogInUser.m_nLogInSMKey;

            _stEventList = m_WebSrvManager.SelectEventTypeList(UUID);
            if (_stEventList != null)
            {
                EventTable EventTable = new EventTable();
                for (int i = 0; i < _stEventList.Count; i++)
                {
                    EventInfo item = _stEventList[i];
                    EventTable.Add(item);
                }

                ReqObj.m_lstData.Clear();
                ReqObj.m_lstData.Add(EventTable);

                return (int)RES_CODE.SUCCESS;
            }

            return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
        }

        #endregion 이벤트 설정 관련 함수


        #region 공지사항

        public int Req_GetAnnouncement(RequestObj ReqObj)
        {
            // A null or empty request list returns a failure code at once, without calling
            // OnResponse. A server failure, by contrast, still produces a response.
            if (ReqObj.m_lstData == null)
            {
                return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
            }

            if (ReqObj.m_lstData.Count == 0)
            {
                return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
            }

            AnnouncementQuery Query = (AnnouncementQuery)ReqObj.m_lstData[0];

            List<AnnouncementInfo> _stAnnounceList = new List<AnnouncementInfo>();
            Guid UUID = m_LogInUser.m_nLogInSMKey;

            // The query type is passed as uint along with the keyword, under the login SM key.
            _stAnnounceList = m_WebSrvManager.SelectAnnouncementList(UUID, (uint)Query.m_nQueryType, Query.m_strQueryKeyword);

            if (_stAnnounceList != null)
            {
                // Clearing first removes the query object, so the reply list holds only
                // announcements, one item each, and no wrapper.
                ReqObj.m_lstData.Clear();
                for (int i = 0; i < _stAnnounceList.Count;i++)
                {
                    ReqObj.m_lstData.Add(_stAnnounceList[i]);
                }

                return OnResponse(ReqObj);
            }
            else
            {
                // On failure the query object is still at index 0 when the response goes out.
                ReqObj.m_nResCode = RES_CODE.REQUEST_FAIL_FROM_SERVER;
                return OnResponse(ReqObj);
            }
        }

        public int Req_InsertAnnouncement(RequestObj ReqObj)
        {
            if (ReqObj.m_lstData == null)
            {
                return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
            }

            if (ReqObj.m_lstData.Count == 0)
            {
                return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
            }

            // Insert, update and delete share one shape: the same guards, the login SM key, the
            // first AnnouncementInfo, the server code copied into ReqObj, then OnResponse.
            AnnouncementInfo announceInfo = (AnnouncementInfo)ReqObj.m_lstData[0]; 
            Guid nLoginUUID = m_LogInUser.m_nLogInSMKey;
            
            int nRes = m_WebSrvManager.InsertAnnouncement(nLoginUUID, announceInfo);
            ReqObj.m_nResCode = (RES_CODE)nRes;
            return OnResponse(ReqObj);
        }

        public int Req_UpdaeteAnnouncement(RequestObj ReqObj)
        {
            if (ReqObj.m_lstData == null)
            {
                return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
            }

            if (ReqObj.m_lstData.Count == 0)
            {
                return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
            }
            
            AnnouncementInfo announceInfo = (AnnouncementInfo)ReqObj.m_lstData[0];
            Guid nLoginUUID = m_LogInUser.m_nLogInSMKey;
            
            int nRes = m_WebSrvManager.UpdateAnnouncement(nLoginUUID, announceInfo);
            ReqObj.m_nResCode = (RES_CODE)nRes;
            return OnResponse(ReqObj);
        }

        public int Req_DeleteAnnouncement(RequestObj ReqObj)
        {
            if (ReqObj.m_lstData == null)
            {
                return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
            }

            if (ReqObj.m_lstData.Count == 0)
            {
                return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
            }

            AnnouncementInfo AnnouncementInfo = (AnnouncementInfo)ReqObj.m_lstData[0];
            Guid nLoginUUID = m_LogInUser.m_nLogInSMKey;
            // The whole AnnouncementInfo is passed for deletion, not only its Uuid.
            int nRes = m_WebSrvManager.DeleteAnnouncement(nLoginUUID, AnnouncementInfo);
            ReqObj.m_nResCode = (RES_CODE)nRes;
            return OnResponse(ReqObj);
        }

        #endregion 공지사항



        #region PanoramaCamera

        public int Req_SelectPanoramaCameraAssignInfo(RequestObj ReqObj)
        {
            if (ReqObj.m_lstData == null)
            {
                return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
            }

            if (ReqObj.m_lstData.Count == 0)
            {
                return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
            }

            PanoramaAssignInfo AssignInfo = (PanoramaAssignInfo)ReqObj.m_lstData[0];
            Guid nLoginUUID = m_LogInUser.m_nLogInSMKey;
            // The server result replaces the query object in the list. m_nResCode is not written
            // here, so the response carries whatever code the request already had.
            AssignInfo = m_WebSrvManager.SelectPanoramaCameraAssignInfo(nLoginUUID, AssignInfo);
            ReqObj.m_lstData.Clear();
            ReqObj.m_lstData.Add(AssignInfo);

            return OnResponse(ReqObj);
        }

        public int Req_SelectPanoramaMapInfo(RequestObj ReqObj)
        {
            if (ReqObj.m_lstData == null)
            {
                return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
            }

            if (ReqObj.m_lstData.Count == 0)
            {
                return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
            }

            PanoramaMapInfo MapInfo = (PanoramaMapInfo)ReqObj.m_lstData[0];

            // The map file is fetched under the map's Uuid string, with an empty file name.
            int nRes = m_WebSrvManager.FileDownload(MapInfo.m_strMapFilePath, "", FILE_TYPE.PANORAMA_MAP_FILE, MapInfo.Uuid.ToString());

            ReqObj.m_nResCode = (RES_CODE)nRes;
            // Only SUCCESS keeps the download code. NO_DATA and every other code are replaced by
            // 0, so m_bIsValid is the only place the outcome remains. MapInfo is the same object
            // as the list item, so the flag reaches the receiver.
            if (ReqObj.m_nResCode == RES_CODE.SUCCESS)
            {
                MapInfo.m_bIsValid = true;
            }
            else if (ReqObj.m_nResCode == RES_CODE.NO_DATA)
            {
                MapInfo.m_bIsValid = false;
                ReqObj.m_nResCode = 0;
            }
            else
            {
                MapInfo.m_bIsValid = false;
                ReqObj.m_nResCode = 0;
            }

            return OnResponse(ReqObj);
        }

        public int Req_UpdatePanoramaMapInfo(RequestObj ReqObj)
        {
            if (ReqObj.m_lstData == null)
            {
                return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
            }

            if (ReqObj.m_lstData.Count == 0)
            {
                return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
            }

            PanoramaMapInfo MapInfo = (PanoramaMapInfo)ReqObj.m_lstData[0];
            string strFileUUID = MapInfo.Uuid.ToString();

            // The map's Uuid goes in as a string by ref, and FileUpload may change it.
            int nRes = m_WebSrvManager.FileUpload(MapInfo.m_strMapFilePath, "", FILE_TYPE.PANORAMA_MAP_FILE, ref strFileUUID, "");
            // The string left by FileUpload is parsed back; new Guid throws FormatException if it
            // is not a valid GUID string. The new value is written onto the list item itself.
            MapInfo.Uuid = new Guid(strFileUUID);
            ReqObj.m_nResCode = (RES_CODE)nRes;
            return OnResponse(ReqObj);
        }

        public int Req_UpdatePanoramaCameraAssignInfo(RequestObj ReqObj, bool bDelete)
        {
            if (ReqObj.m_lstData == null)
            {
                return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
            }

            if (ReqObj.m_lstData.Count == 0)
            {
                return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
            }

            PanoramaAssignInfo AssignInfo = (PanoramaAssignInfo)ReqObj.m_lstData[0];
            // bDelete is passed through unchanged, so one method serves both assigning and
            // removing.
            int nRes = m_WebSrvManager.UpdatePanoramaCameraAssignInfo(AssignInfo, bDelete);
            
            ReqObj.m_nResCode = (RES_CODE)nRes;
            
            return OnResponse(ReqObj);
        }

        #endregion PanoramaCamera


        #region SSL Option

        /// <summary>
        /// There is no list guard here. The SSL data is appended to whatever the request list
        /// already holds, so it follows any earlier items. The code from SelectSSLInformation is
        /// reported even on failure.
        /// </summary>
        public int Req_GetSSLOption(RequestObj ReqObj)
        {
            SSLInformation data = new SSLInformation();
            Guid loginSMKey = m_LogInUser.m_nLogInSMKey;
            int nRes = m_WebSrvManager.SelectSSLInformation(loginSMKey, data);

            // An option of 0 clears the cached certificate name and expiry. Any other option keeps
            // the previously cached values.
            if (data.m_nOption == 0)
            {
                m_strSSLCertificationName = "";
                m_strSSLExpireDate = "";
            }

            // The expiry and certificate name always come from the cached fields, overriding
            // anything SelectSSLInformation put into data.
            data.m_strExpireDate = m_strSSLExpireDate;
            data.m_strCertificationName = m_strSSLCertificationName;

            ReqObj.m_nResCode = (RES_CODE)nRes;
            ReqObj.m_lstData.Add(data);

            return OnResponse(ReqObj);
        }

        public int Req_UpdateSSLOption(RequestObj ReqObj)
        {
            if (ReqObj.m_lstData == null)
            {
                return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
            }

            if (ReqObj.m_lstData.Count == 0)
            {
                return (int)RES_CODE.REQUEST_FAIL_FROM_SERVER;
            }

            SSLInformation data = (SSLInformation)ReqObj.m_lstData[0];
            
            int nRes = (int)m_WebSrvManager.UpdateSSLInformation(data);

            ReqObj.m_nResCode = (RES_CODE)nRes;

            // The cache is cleared only when the update succeeds and the option is 0; a failed
            // update or any other option leaves it as it was.
            if (nRes == (int)RES_CODE.SUCCESS && data.m_nOption == 0)
            {
                m_strSSLCertificationName = "";
                m_strSSLExpireDate = "";
            }

            return OnResponse(ReqObj);
        }

        #endregion SSL Option


        #region Federation 

        public int Req_FederationRequest(RequestObj ReqObj)
        {
            // No server call is made; the request is answered as it arrived.
            return OnResponse(ReqObj);
        }

        /// <summary>
        /// Site, ordering and media-gateway data are loaded from the server for nSMKey. Results
        /// come back through an EVENT_DATA_UPDATE event, not a return value. nSystemUID is not read
        /// in the body.
        /// </summary>
        public void RequestFederatedSystemUnits(Guid nSMKey, UInt64 nSystemUID)
        {
            List<BaseObj> FedDeviceList = null;
            FedDeviceList = m_WebSrvManager.GetFederationSiteList(nSMKey);

            List<BaseObj> SiteObjList = null;
            SiteObjList = m_WebSrvManager.SelectSiteList(nSMKey);

            foreach (BaseObj siteObj in SiteObjList)
            {
                // GetType() is compared for an exact match, so only objects whose runtime type is
                // exactly Site get their ordering filled; subclasses of Site are skipped.
                if (siteObj.GetType() == typeof(Site))
                {
                    // A null ordering result leaves the site's existing list alone. A non-null
                    // result replaces that list completely.
                    List<Site.Ordering> orderinglist = m_WebSrvManager.SelectOrdering(nSMKey, siteObj.Uuid);
                    if (orderinglist != null)
                    {
                        ((Site)siteObj).m_lstOrdering.Clear();
                        ((Site)siteObj).m_lstOrdering.AddRange(orderinglist);
                    }

                }
            }

            List<BaseObj> lstMediagateway = null;
            {
                MediaGateway info = null;

                ComponentListStubModel modelList = new ComponentListStubModel();
                // The request names the "mediagateway" component type and passes empty Guids and
                // zeros as the remaining arguments.
                int nRes = m_WebSrvManager.GET_COMPONENT_LIST(nSMKey, "mediagateway", new Guid(), new Guid(), 0, 0, ref modelList);
                if (nRes != (int)HTTP_STATUS_CODE.OK)
                {
                    if (modelList.ComponentList != null)
                    {
                        if (modelList.ComponentList.Count > 0)
                        {
                            // The list is created only when there is at least one component; with
                            // none, the loop below does not run and lstMediagateway stays null.
                            lstMediagateway = new List<BaseObj>();
                        }

                        foreach (var item in modelList.ComponentList)
                        {
                            info = ObjConverter.convert(item);
                            lstMediagateway.Add(info);
                        }

                        EventObj evt = new EventObj();
                        evt.m_nParam = (int)MAN_TYPE.DATA_MANAGER;
                        evt.m_nCommand = EVENT_TYPE.EVENT_DATA_UPDATE;
                        evt.m_nSubCommand = SUB_EVENT_TYPE.MEDIAGATEWAY_LIST_UPDATE;
                        // When no gateways were found, the MEDIAGATEWAY_LIST_UPDATE event is still
                        // raised, with no data.
                        if (lstMediagateway != null)
                        {
                            evt.m_lstData.AddRange(lstMediagateway);
                        }
                        OnEvent(evt);
                    }
                }
            }
        }

        #endregion Federation


        #region Message 통보 관련 함수

        #region CHILD_FEDERATION_ASSIGN_UPDATE

        public int NotifyChildFederationAssignUpdate(Guid nSMKey, StwChildFederationAssignUpdateMsg pDBUpdateInfo)
        {

            // A null message is ignored. On the ES model every non-null message becomes a
            // NOTI_STAT_NETWORK_ERROR event with an empty Guid and a MSG_BROKER_ERROR code,
            // whatever its operation. Other models branch on the operation.
            if (pDBUpdateInfo == null)
            {
                return (int)RES_CODE.SUCCESS;
            }

            EventObj evt = new EventObj();
            evt.m_nParam = (int)MAN_TYPE.DATA_MANAGER;

            if (CommUtil.GetModelType() == MODEL_TYPE.ES)
            {
                evt.m_nCommand = EVENT_TYPE.NOTI_STAT_NETWORK_ERROR;
                evt.m_Uuid = new Guid();
                evt.m_nResCode = (RES_CODE)STATUS_CODE.MSG_BROKER_ERROR;
                return OnEvent(evt);
            }

            switch (pDBUpdateInfo.m_nOperation)
            {
                case (int)DB_OPERATION.DELETE:
                    {
                        // A DELETE with both parent lists empty returns at once. Otherwise each
                        // string must parse as a Guid, or new Guid throws FormatException, and the
                        // case ends with SUCCESS and no event.
                        if (pDBUpdateInfo.m_lstParentUIDList.Count == 0 && pDBUpdateInfo.m_lstExternalParentUIDList.Count == 0)
                        {
                            return (int)RES_CODE.SUCCESS;
                        }

                        List<Guid> lstParentUID = new List<Guid>();
                        for (int i = 0; i < pDBUpdateInfo.m_lstParentUIDList.Count; i++)
                        {
                            lstParentUID.Add(new Guid(pDBUpdateInfo.m_lstParentUIDList[i]));
                        }

                        List<Guid> lstExternalParentUID = new List<Guid>();
                        for (int i = 0; i < pDBUpdateInfo.m_lstExternalParentUIDList.Count; i++)
                        {
                            lstExternalParentUID.Add(new Guid(pDBUpdateInfo.m_lstExternalParentUIDList[i]));
                        }
                        break;
                    }

                // Only the first site UID is used, and it is raised as a SITE_STATUS event. A null
                // or empty site list falls through to SUCCESS with no event.
                case DB_NOTI_FEDERATION_CONNECT:
                    {
                        if (pDBUpdateInfo.m_lstSiteUIDList != null)
                        {
                            if (pDBUpdateInfo.m_lstSiteUIDList.Count > 0)
                            {
                                Guid siteUid = new Guid(pDBUpdateInfo.m_lstSiteUIDList[0]);
                                evt.m_nCommand = EVENT_TYPE.EVENT_STATUS;
                                evt.m_nSubCommand = SUB_EVENT_TYPE.SITE_STATUS;
                                evt.m_Uuid = siteUid;
                                return OnEvent(evt);
                            }
                        }
                        break;
                    }

                default:
                    {
                        break;
                    }
            }
            return (int)RES_CODE.SUCCESS;
        }
        #endregion CHILD_FEDERATION_ASSIGN_UPDATE

        #region MAPPING_UPDATE_LIST [Client<-Service]
        public int NotifyMappingUpdate(Guid nSMKey, MappingListUpdateList MsgMapping, bool bDelete)
        {
            // Only the CMS and WEB models react; every other model returns 0 without raising an
            // event. A message whose Mapping array is null still raises an event, with no camera
            // entries.
            if (CommUtil.GetModelType() == MODEL_TYPE.CMS ||
                CommUtil.GetModelType() == MODEL_TYPE.WEB)
            {
                PanoramaAssignInfo ExPanoraAssignInfo = new PanoramaAssignInfo();

                // A notice without a message names no panorama, so nothing is raised.
                if (MsgMapping == null)
                    return 0;
                if (MsgMapping != null)
                {
                    if (MsgMapping.Mapping != null)
                    {
                        for (int i = 0; i < MsgMapping.Mapping.Length; i++)
                        {
                            PanoramaAssignInfo.PanoramaAssignCamInfo assignCamInfo = new PanoramaAssignInfo.PanoramaAssignCamInfo();
                            // MappingPID becomes the box camera's parent and MappingID the camera
                            // itself. Both must be valid GUID strings.
                            assignCamInfo.m_BoxCamParentUuid = new Guid(MsgMapping.Mapping[i].MappingPID);
                            assignCamInfo.m_BoxCamUuid = new Guid(MsgMapping.Mapping[i].MappingID);
                            ExPanoraAssignInfo.m_lstPanoramaAssignCamInfo.Add(assignCamInfo);
                        }
                    }
                }

                ExPanoraAssignInfo.Uuid = new Guid(MsgMapping.TargetID);

                // The parent comes from the local m_DataCenter lookup of TargetID, not from the
                // message.
                ExPanoraAssignInfo.ParentUuid = m_DataCenter.GetParentUuid(new Guid(MsgMapping.TargetID));

                EventObj eventObj = new EventObj();
                eventObj.m_Uuid = ExPanoraAssignInfo.Uuid;
                eventObj.m_ParentUuid = ExPanoraAssignInfo.ParentUuid;
                eventObj.m_nParam = (int)MAN_TYPE.DATA_MANAGER;
                // bDelete only chooses between the delete and update commands; the payload is
                // built the same way for both.
                if(bDelete)
                {
                    eventObj.m_nCommand = EVENT_TYPE.MAPPING_PANORAMA_BOXCAM_DELETE;
                }
                else
                {
                    eventObj.m_nCommand = EVENT_TYPE.MAPPING_PANORAMA_BOXCAM_UPDATE;
                }

                eventObj.m_lstData.Add(ExPanoraAssignInfo);
                return OnEvent(eventObj);
            }
            return 0;
        }
        #endregion MAPPING_UPDATE_LIST [Client<-Service]

        #region DB_SYNC_START_END [Client<-Service]
        public int NotifyAssignUpdate(Guid nSMKey, StwDBUpdateMsg pDBUpdateInfo)
        {
            if (pDBUpdateInfo == null)
            {
                return (int)RES_CODE.SUCCESS;
            }

            // On the ES model, only DELETE operations pass this point. A DELETE is also skipped
            // when m_nRequestUid equals m_UserUID.ToString(), compared as strings with ==, so it
            // is an exact, case-sensitive match.
            if (CommUtil.GetModelType() == MODEL_TYPE.ES)
            {
                if (pDBUpdateInfo.m_nOperation != (int)DB_OPERATION.DELETE)
                {
                    return (int)RES_CODE.SUCCESS;
                }

                if (pDBUpdateInfo.m_nRequestUid == m_UserUID.ToString())
                {
                    return (int)RES_CODE.SUCCESS;
                }
            }

            // All four UID lists must be empty to skip. For example, an empty channel list with
            // one parent UID still goes on.
            if (pDBUpdateInfo.m_lstChannelUIDList.Count == 0 && pDBUpdateInfo.m_lstParentUIDList.Count == 0 && pDBUpdateInfo.m_lstExternalChannelUIDList.Count == 0 && pDBUpdateInfo.m_lstExternalParentUIDList.Count == 0)
            {
                return (int)RES_CODE.SUCCESS;
            }

            // The three channel-mapping table types are handled only for INSERT and DELETE; any
            // other operation on them is ignored. Layout mapping goes to its own handler whatever
            // the operation, and other types are ignored. SUCCESS is returned in every case.
            if (pDBUpdateInfo.m_nType == USERGROUP_DEVICE_MAPPING || pDBUpdateInfo.m_nType == SITE_EXTERNAL_DEVICE_MAPPING || pDBUpdateInfo.m_nType == (int)DB_TABLE_TYPE.USER_CHANNEL)
            {
                if (pDBUpdateInfo.m_nOperation == (int)DB_OPERATION.INSERT)
                {
                    AddNotifyUserGroupChannelMapping(nSMKey, pDBUpdateInfo);
                }
                else if (pDBUpdateInfo.m_nOperation == (int)DB_OPERATION.DELETE)
                {
                    DeleteNotifyUserGroupChannelMapping(nSMKey, pDBUpdateInfo);
                }
            }
            else if(pDBUpdateInfo.m_nType == USERGROUP_LAYOUT_MAPPING)
            {
                NotifyUserGroupLayoutMappingUpdate(nSMKey, pDBUpdateInfo);
            }

            return (int)RES_CODE.SUCCESS;
        }

        #endregion DB_SYNC_START_END [Client<-Service]

        #endregion Message 통보 관련 함수

    }
}
