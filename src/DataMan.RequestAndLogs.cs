/*
 * Routes each request for this manager to a handler chosen by its command and, for some commands,
 * its sub-command. Handlers that return an int run on the calling thread and usually answer
 * through OnResponseEx themselves. Handlers started with a delegate's BeginInvoke run on a
 * thread-pool thread, and Request returns 0 at once. Their matching OnAsync… callback calls
 * EndInvoke and sends the returned RequestObj through OnResponseEx. That method hands the result
 * to the input sink of the requesting manager type, while events and media go to m_ISystemSink.
 * The log handlers confirm, forward or insert report-line logs through m_WebSrvManager, choosing a
 * log range from the numeric log type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Timers;
using CommonLib;
using CommonLib.Control;
using LogLib;
using CommonLib.IManager;
using System.Security.Cryptography;
using CommonLib.Channels;

using CommonMessageForms;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace DllDataMan
{
    public partial class DataMan : BaseMan
    {
        /// <summary>
        /// Returns the handler's own result for synchronous commands and 0 for commands queued on a
        /// background thread. For those queued commands the real result arrives later through an
        /// OnAsync… callback, so 0 only means the work was started. Unmatched commands and rejected
        /// sub-commands return -1. Some handlers take ReqObj by ref, so they can replace the
        /// caller's object.
        /// </summary>
        public override int Request(ref RequestObj ReqObj)
        {
            switch (ReqObj.m_nCommand)
            {
                case REQ_TYPE.CMD_SERVICE_START:        // 서비스 시작 명령
                    return Req_ServiceStart(ReqObj);
                case REQ_TYPE.CMD_SERVICE_STOP:         // 서비스 중지 명령
                    return Req_ServiceStop(ReqObj);
                case REQ_TYPE.CMD_LOGIN: 			    // 로그인
                    // A CMD_LOGIN with sub-command CMD_MODE_SYSTEM takes the same path as
                    // CMD_SYSTEM_LOGIN. Every other sub-command goes to the normal login handler.
                    if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.CMD_MODE_SYSTEM)
                    {
                        return Req_VMDLogIn(ReqObj);
                    }

                    return Req_LogIn(ReqObj);
                case REQ_TYPE.CMD_LOGOUT:		        // 로그아웃
                    return Req_LogOut(ReqObj);
                case REQ_TYPE.CMD_UIUNLOCK:		        // UI 잠금 해제
                    return Req_UIUNLOCK(ReqObj);
                case REQ_TYPE.CMD_SET:                  // UI 마지막 화면 설정 저장
                    return Req_SetLastEnvironment(ReqObj);
                case REQ_TYPE.CMD_GET:                  // UI 마지막 화면
                    return Req_GetLastEnvironment(ref ReqObj);
                case REQ_TYPE.CMD_ADD:                  // 객체 추가
                    if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.ADD_MEDIA_GATEWAY)
                    {
                        // Media gateway registration runs on a thread-pool thread.
                        // OnAsyncRegMediagatewayResponse calls EndInvoke and sends the reply,
                        // while Request returns 0 straight away.
                        Dele_AsyncReq_RegMediagatewayFunc func = new Dele_AsyncReq_RegMediagatewayFunc(Req_RegMediagateway);
                        func.BeginInvoke(ReqObj, new AsyncCallback(OnAsyncRegMediagatewayResponse), null);
                        return 0;
                    }
                    else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.CMD_LOG_MSG)
                    {
                        // The CMD_LOG_MSG sub-command returns 0 without calling any handler or
                        // OnResponseEx.
                        return 0;
                    }
                    else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.ADD_ARS_OBJECT)
                    {
                        // ARS objects go to the federation handler. Every other CMD_ADD
                        // sub-command falls through to Req_AddObject.
                        return Req_AddFederationObject(ref ReqObj);
                    }

                    return Req_AddObject(ref ReqObj);
                case REQ_TYPE.CMD_DELETE:               // 객체 삭제
                    return Req_DeleteObject(ref ReqObj);

                case REQ_TYPE.CMD_UPDATE:               // 객체 업데이트
                    if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.UPDATE_USERGROUP_LINK)
                    {
                        // User-group links and layout assignment have their own update handlers.
                        // Every other sub-command is a plain object update.
                        return Req_UpdateUserGroup(ReqObj);
                    }
                    else if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.UPDATE_LAYOUT_ASSIGN)
                    {
                        return Req_UpdateLayoutAssign(ReqObj);
                    }

                    return Req_UpdateObject(ref ReqObj);

                case REQ_TYPE.CMD_GET_OBJECT:           // 객체 가져오기
                    return Req_GetObject(ref ReqObj);

                case REQ_TYPE.CMD_PTZ:                  // PTZ 제어 관련 명령                                         
                    // The first data item must be a PtzCtrl. The index and the cast are not
                    // guarded here, so an empty list or a different type throws out of Request.
                    PtzCtrl ptzCtrl = (PtzCtrl)ReqObj.m_lstData[0];

                    switch (ptzCtrl.m_nCommand)
                    {
                        // Only PTZ_CGI commands are acted on. Any other PTZ command, or any other
                        // CGI action, is passed back unchanged through OnResponseEx.
                        case PTZ_COMMAND.PTZ_CGI:
                            {
                                switch (ptzCtrl.m_nAction)
                                {
                                    case PTZ_ACTION.CGI_GET_CAMERA_PRESET:
                                        {
                                            // GetChannel must find the camera, since its
                                            // ParentUuid is passed to SelectCameraPreset; a camera
                                            // the data center does not hold is answered NO_DATA.
                                            BaseUnit Cam = m_DataCenter.GetChannel(ptzCtrl.Uuid);
                                            // This break leaves only the inner action switch. The
                                            // request with NO_DATA set still goes out through
                                            // OnResponseEx below.
                                            if (Cam == null)
                                            {
                                                ReqObj.m_nResCode = RES_CODE.NO_DATA;
                                                break;
                                            }
                                            List<PtzCtrl.ListItem> lstItems = m_WebSrvManager.SelectCameraPreset(Cam.ParentUuid, ptzCtrl.Uuid);
                                            // A null preset list leaves m_lstItem exactly as the
                                            // caller sent it. A non-null list replaces its whole
                                            // contents, even when that list is empty.
                                            if (lstItems != null)
                                            {
                                                ptzCtrl.m_lstItem.Clear();

                                                for (int i = 0; i < lstItems.Count; i++)
                                                {
                                                    ptzCtrl.m_lstItem.Add(lstItems[i]);
                                                }
                                            }
                                            // m_lstData is rebuilt to hold only ptzCtrl, so any
                                            // extra items sent with the request are not in the
                                            // response.
                                            ReqObj.m_lstData.Clear();
                                            ReqObj.m_lstData.Add(ptzCtrl);
                                        }
                                        break;
                                    case PTZ_ACTION.CGI_DEL_CAMERA_PRESET:
                                    case PTZ_ACTION.CGI_UPDATE_CAMERA_PRESET:
                                        // Delete and update both use UpdateCameraPreset, and its
                                        // int result is cast straight into RES_CODE.
                                        ReqObj.m_nResCode = (RES_CODE)m_WebSrvManager.UpdateCameraPreset(ptzCtrl);
                                        break;
                                }
                            }
                            break;
                    }
                    // Every PTZ request is answered here on the calling thread, whichever action
                    // it carried.
                    return OnResponseEx(ReqObj);
                case REQ_TYPE.CMD_LIGHT_CONTROL:
                    return Req_LightControl(ref ReqObj);
                case REQ_TYPE.CMD_CONFIG_EXPORT:       // 환경 설정 내보내기
                    return Req_ConfigExport(ref ReqObj);
                case REQ_TYPE.CMD_CONFIG_IMPORT:       // 환경 설정 가져오기
                    return Req_ConfigImport(ref ReqObj);
                case REQ_TYPE.CMD_RESET:
                    // A reset is carried out only for SUB_CMD_APPLIANCE_ONLY. Any other
                    // sub-command returns -1 without a response.
                    if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.SUB_CMD_APPLIANCE_ONLY)
                        return Req_SystemDB_Reset(ReqObj);
                    else
                        return -1;
                case REQ_TYPE.CMD_LOG_INSERT:
                    return Req_InsertLog(ReqObj);

                case REQ_TYPE.CMD_LOG_UPDATE:
                    return Req_UpdateLog(ReqObj);

                case REQ_TYPE.CMD_LOG_QUERY:            // Log 검색
                    // The log query runs in the background because Req_LogQuery returns the
                    // RequestObj. OnAsyncLogQueryResponse forwards that object once it is done.
                    Dele_AsyncReq_LogQueryFunc LogQueryFunc = new Dele_AsyncReq_LogQueryFunc(Req_LogQuery);
                    LogQueryFunc.BeginInvoke(ReqObj, new AsyncCallback(OnAsyncLogQueryResponse), null);
                    return 0;
                case REQ_TYPE.CMD_DEVICE_PAN_AUTHORITY_TEST:
                    // The PTZ authority test runs in the background, and its callback forwards the
                    // returned RequestObj.
                    Dele_AsyncReq_PtzAuthorityFunc PANFunc = new Dele_AsyncReq_PtzAuthorityFunc(Req_PtzAuthority);
                    PANFunc.BeginInvoke(ReqObj, new AsyncCallback(OnAsyncPtzAuthorityResponse), null);
                    return 0;
                case REQ_TYPE.CMD_DEVICE_EMAIL_TEST:
                    return Req_EmailTest(ReqObj);
                case REQ_TYPE.CMD_PASSWORD_CHANGE:
                    return Req_PasswordChange(ReqObj);
                case REQ_TYPE.CMD_DEVICE_DDNS_TEST:
                    // The DDNS test also runs in the background. Req_DdnsTest records pass or fail
                    // in the DdnsTest item, and OnAsyncDDNSTestResponse sends the reply.
                    Dele_AsyncReq_DDNSFunc ddnsFunc = new Dele_AsyncReq_DDNSFunc(Req_DdnsTest);
                    ddnsFunc.BeginInvoke(ReqObj, new AsyncCallback(OnAsyncDDNSTestResponse), null);
                    
                    return 0;
                case REQ_TYPE.CMD_LOG_BACKUP:
                    return Req_LogBackup(ref ReqObj);
                case REQ_TYPE.CMD_GET_LICENSE:             // 라이선스 가져오기
                    return Req_GetLicense(ReqObj);
                case REQ_TYPE.CMD_UPDATE_LICENSE:             // 라이선스 갱신
                    return Req_UpdaeteLicense(ReqObj);

                case REQ_TYPE.CMD_CHANGE_MEDIAGATEWAY:          //미디어게이트웨이 변경
                    return Req_ChangeMediagateway(ReqObj);

                case REQ_TYPE.CMD_UPDATE_CAMERA_MASK:           // 카메라 마스크 설정
                    return Req_UpdateCameraMask(ReqObj);

                case REQ_TYPE.CMD_GET_CAMERA_MASK:              // 카메라 마스크 가져오기
                    // Reading the camera mask runs in the background, and
                    // OnAsyncGetCameraMaskResponse forwards the result.
                    Dele_AsyncReq_GetCameraMask funcGetCameraMask = new Dele_AsyncReq_GetCameraMask(Req_GetCameraMask);
                    funcGetCameraMask.BeginInvoke(ReqObj, new AsyncCallback(OnAsyncGetCameraMaskResponse), null);
                    return 0;
                case REQ_TYPE.CMD_FILE_UPLOAD:  // 파일 업로드                      
                    return Req_FileUpload(ref ReqObj);
                case REQ_TYPE.CMD_FILE_DOWNLOAD: // 파일 다운로드.
                    return Req_FileDownload(ref ReqObj);
                case REQ_TYPE.CMD_GET_ANNOUNCEMENT_OBJECT:          // Announcement 가져오기
                    return Req_GetAnnouncement(ReqObj);
                case REQ_TYPE.CMD_ADD_ANNOUNCEMENT_OBJECT:          // Announcement 추가
                    return Req_InsertAnnouncement(ReqObj);
                case REQ_TYPE.CMD_UPDATE_ANNOUNCEMENT_OBJECT:       // Announcement 갱신
                    return Req_UpdaeteAnnouncement(ReqObj);
                case REQ_TYPE.CMD_DELETE_ANNOUNCEMENT_OBJECT:       // Announcement 삭제
                    return Req_DeleteAnnouncement(ReqObj);

                case REQ_TYPE.CMD_GET_HEALTH_CHECK_INFO:
                    // m_nParam 0 runs the health check in the background and replies through
                    // OnAsyncGetHealthCheckInfo. Any non-zero value runs it on the calling thread
                    // instead. That result is not passed to OnResponseEx by this switch, and 0 is
                    // returned either way.
                    if (ReqObj.m_nParam == 0)
                    {
                        Dele_AsyncReq_GetHealthCheckInfo funcCheckInfo = new Dele_AsyncReq_GetHealthCheckInfo(Req_GetHealthCheckInfo);
                        funcCheckInfo.BeginInvoke(ReqObj, new AsyncCallback(OnAsyncGetHealthCheckInfo), null);
                        return 0;
                    }
                    else
                    {
                        Req_GetHealthCheckInfo(ReqObj);
                        return 0;
                    }

                case REQ_TYPE.CMD_GET_ENTITY:
                    return Req_GetEntity(ref ReqObj);

                case REQ_TYPE.CMD_GET_EVENTTABLE:
                    return Req_GetEventTable(ref ReqObj);

                case REQ_TYPE.CMD_UPDATE_EVENTTABLE:
                    return Req_UpdateEventTable(ReqObj);

                case REQ_TYPE.CMD_ADD_EVENTTYPE:
                    return Req_InsertEventType(ReqObj);

                case REQ_TYPE.CMD_DELETE_EVENTTYPE:
                    return Req_DeleteEventType(ReqObj);

                case REQ_TYPE.CMD_GET_SSL_OPTION:
                    return Req_GetSSLOption(ReqObj);

                case REQ_TYPE.CMD_UPDATE_SSL_OPTION:
                    return Req_UpdateSSLOption(ReqObj);
                case REQ_TYPE.CMD_DO_MANUAL_SYNC_LDAP:
                    return REQ_DoManualSyncLDAP(ref ReqObj);

                case REQ_TYPE.CMD_GET_PANORAMA_CAMERA_ASSIGN:
                    return Req_SelectPanoramaCameraAssignInfo(ReqObj);

                case REQ_TYPE.CMD_UPDATE_PANORAMA_CAMERA_ASSIGN:
                    // Panorama assignment update and delete share one handler. The bool argument
                    // is true only for the delete command.
                    return Req_UpdatePanoramaCameraAssignInfo(ReqObj, false);

                case REQ_TYPE.CMD_DELETE_PANORAMA_CAMERA_ASSGN:
                    return Req_UpdatePanoramaCameraAssignInfo(ReqObj, true);

                case REQ_TYPE.CMD_GET_PANORAMA_MAP:
                    return Req_SelectPanoramaMapInfo(ReqObj);

                case REQ_TYPE.CMD_UPDATE_PANORAMA_MAP:
                    return Req_UpdatePanoramaMapInfo(ReqObj);

                case REQ_TYPE.CMD_SYSTEM_LOGIN:
                    // A system login is accepted only with sub-command CMD_MODE_SYSTEM, otherwise
                    // -1.
                    if (ReqObj.m_nSubCommand == SUB_REQ_TYPE.CMD_MODE_SYSTEM)
                    {
                        return Req_VMDLogIn(ReqObj);
                    }
                    return -1;

                case REQ_TYPE.CMD_SYSTEM_LOGOUT:
                    // A system logout is acknowledged with 0, without a handler or a response.
                    return 0;

                case REQ_TYPE.CMD_DEVICE_LOGIN:
                    return Req_DeviceLogin(ref ReqObj);

                case REQ_TYPE.CMD_DEVICE_LOGOUT:
                    return Req_DeviceLogout(ref ReqObj);

                case REQ_TYPE.CMD_APPROVAL:
                    return Req_Approval(ref ReqObj);
            }

            // Any command not matched above ends here with -1.
            return -1;
        }

        /// <summary>
        /// Each OnAsync… callback runs after its delegate's BeginInvoke finishes. It casts the
        /// IAsyncResult to AsyncResult to get back the delegate and calls EndInvoke, which returns
        /// the handler's RequestObj or rethrows the handler's exception. It then sends the result
        /// through OnResponseEx.
        /// </summary>
        public void OnAsyncPtzAuthorityResponse(IAsyncResult ar)
        {
            AsyncResult asyncResult = (AsyncResult)ar;
            Dele_AsyncReq_PtzAuthorityFunc func = (Dele_AsyncReq_PtzAuthorityFunc)asyncResult.AsyncDelegate;
            RequestObj ReqObj = func.EndInvoke(ar);
            OnResponseEx(ReqObj);
        }

        /// <summary>
        /// Same callback steps as the others, for the camera mask reader.
        /// </summary>
        public void OnAsyncGetCameraMaskResponse(IAsyncResult ar)
        {
            AsyncResult asyncResult = (AsyncResult)ar;
            Dele_AsyncReq_GetCameraMask func = (Dele_AsyncReq_GetCameraMask)asyncResult.AsyncDelegate;
            RequestObj ReqObj = func.EndInvoke(ar);
            OnResponseEx(ReqObj);
        }

        /// <summary>
        /// Same callback steps, for the background health-check path chosen when m_nParam is 0.
        /// </summary>
        public void OnAsyncGetHealthCheckInfo(IAsyncResult ar)
        {
            AsyncResult asyncResult = (AsyncResult)ar;
            Dele_AsyncReq_GetHealthCheckInfo func = (Dele_AsyncReq_GetHealthCheckInfo)asyncResult.AsyncDelegate;
            RequestObj ReqObj = func.EndInvoke(ar);
            OnResponseEx(ReqObj);
        }

        
        /// <summary>
        /// Same callback steps, for a Dele_AsyncReq_UpdateUserGroupFunc delegate.
        /// </summary>
        public void OnAsyncUpdateUserGroupResponse(IAsyncResult ar)
        {
            AsyncResult asyncResult = (AsyncResult)ar;
            Dele_AsyncReq_UpdateUserGroupFunc func = (Dele_AsyncReq_UpdateUserGroupFunc)asyncResult.AsyncDelegate;
            RequestObj ReqObj = func.EndInvoke(ar);
            OnResponseEx(ReqObj);
        }

        /// <summary>
        /// Req_LogQuery returns null when its first data item is null. In that case OnResponseEx
        /// receives null, calling PopRequestor on it throws, and the catch there logs the exception
        /// and returns 65535.
        /// </summary>
        public void OnAsyncLogQueryResponse(IAsyncResult ar)
        {
            AsyncResult asyncResult = (AsyncResult)ar;
            Dele_AsyncReq_LogQueryFunc func = (Dele_AsyncReq_LogQueryFunc)asyncResult.AsyncDelegate;
            RequestObj ReqObj = func.EndInvoke(ar);
            OnResponseEx(ReqObj);
        }

        /// <summary>
        /// Forwards the result of the background media gateway registration started by CMD_ADD.
        /// </summary>
        public void OnAsyncRegMediagatewayResponse(IAsyncResult ar)
        {
            AsyncResult asyncResult = (AsyncResult)ar;
            Dele_AsyncReq_RegMediagatewayFunc func = (Dele_AsyncReq_RegMediagatewayFunc)asyncResult.AsyncDelegate;
            RequestObj ReqObj = func.EndInvoke(ar);
            OnResponseEx(ReqObj);
        }

        /// <summary>
        /// Forwards the result of the background DDNS test.
        /// </summary>
        public void OnAsyncDDNSTestResponse(IAsyncResult ar)
        {
            AsyncResult asyncResult = (AsyncResult)ar;
            Dele_AsyncReq_DDNSFunc func = (Dele_AsyncReq_DDNSFunc)asyncResult.AsyncDelegate;
            RequestObj ReqObj = func.EndInvoke(ar);
            OnResponseEx(ReqObj);
        }

        /// <summary>
        /// This callback raises an EVT_FORCE_LOGOUT event through OnEvent to the system sink,
        /// rather than replying to a requestor.
        /// </summary>
        public void OnAsyncForceLogOutResponse(IAsyncResult ar)
        {
            AsyncResult asyncResult = (AsyncResult)ar;
            Dele_AsyncReq_LogOutFunc func = (Dele_AsyncReq_LogOutFunc)asyncResult.AsyncDelegate;
            RequestObj ReqObj = func.EndInvoke(ar);
            EventObj EvtObj = new EventObj();
            // When m_lstData is not null it must hold at least one item, with a Log first. That
            // Log becomes the event's only data item.
            if (ReqObj.m_lstData != null)
            {
                Log Obj = (Log)ReqObj.m_lstData[0];
                EvtObj.m_lstData.Add(Obj);
            }
            EvtObj.m_nCommand = EVENT_TYPE.EVT_FORCE_LOGOUT;
            OnEvent(EvtObj);
        }
        /// <summary>
        /// Every case, including default, only breaks. Every response therefore reaches
        /// OnResponseEx unchanged, and the command makes no difference to the result.
        /// </summary>
        public override int OnResponse(RequestObj ResObj)
        {
            switch (ResObj.m_nCommand)
            {
                case REQ_TYPE.CMD_SERVICE_START:        // 서비스 시작 명령
                    break;
                case REQ_TYPE.CMD_SERVICE_STOP:         // 서비스 중지 명령
                    break;
                case REQ_TYPE.CMD_LOGIN: 			    // 로그인
                    break;
                case REQ_TYPE.CMD_LOGOUT:		        // 로그아웃
                    break;
                case REQ_TYPE.CMD_UIUNLOCK:		        // UI 잠금 해제
                    break;
                case REQ_TYPE.CMD_SET:                  // UI 마지막 화면 설정 저장
                    break;
                case REQ_TYPE.CMD_GET:                  // UI 마지막 화면
                    break;
                case REQ_TYPE.CMD_PTZ:                  // PTZ 제어 관련 명령
                    break;
                case REQ_TYPE.CMD_ADD:                  // 객체 추가
                    break;
                case REQ_TYPE.CMD_DELETE:               // 객체 삭제
                    break;

                case REQ_TYPE.CMD_UPDATE:               // 객체 업데이트
                    break;

                case REQ_TYPE.CMD_GET_OBJECT:           // 객체 가져오기
                    break;

                case REQ_TYPE.CMD_LIGHT_CONTROL:
                    break;

                case REQ_TYPE.CMD_CONFIG_EXPORT:       // 환경 설정 내보내기
                    break;

                case REQ_TYPE.CMD_CONFIG_IMPORT:       // 환경 설정 가져오기
                    break;

                case REQ_TYPE.CMD_RESET:
                    break;

                case REQ_TYPE.CMD_LOG_INSERT:
                    break;

                case REQ_TYPE.CMD_LOG_UPDATE:
                    break;

                case REQ_TYPE.CMD_LOG_QUERY:            // Log 검색
                    break;

                case REQ_TYPE.CMD_DEVICE_PAN_AUTHORITY_TEST:
                    break;

                case REQ_TYPE.CMD_DEVICE_EMAIL_TEST:
                    break;

                case REQ_TYPE.CMD_PASSWORD_CHANGE:
                    break;

                case REQ_TYPE.CMD_DEVICE_DDNS_TEST:
                    break;

                case REQ_TYPE.CMD_LOG_BACKUP:
                    break;
                default:
                    break;
            }
            return OnResponseEx(ResObj);
        }

        /// <summary>
        /// Delivers a finished request to the manager that asked for it, in three steps.
        /// PopRequestor yields that manager's type, and a negative return gives 1. GetInputSink
        /// then finds that manager's sink, and a null sink gives 1077. Otherwise the sink's own
        /// OnResponse result is returned.
        /// </summary>
        public int OnResponseEx(RequestObj ResObj)
        {
            MAN_TYPE nType = MAN_TYPE.MAN_NONE;
            IManInputSink Sink = null;

            try
            {
                if (ResObj.PopRequestor(ref nType) < 0)
                    return 1;

                if ((Sink = GetInputSink(nType)) == null)
                    return 1077;

                return Sink.OnResponse(ResObj);
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into 65535. This includes one thrown by the
                // sink or caused by a null ResObj. Callers see a code, never an exception.
                LogManager.OutputDebugString(LogManager.MT_ERROR, this, "[EXCEPTION] OnResponseEx : " + ex.Message);
                return 65535;
            }
        }

        /// <summary>
        /// Copies m_ISystemSink into a local, so the null check and the call use the same
        /// reference. Returns 260 when no system sink is set.
        /// </summary>
        public override int OnEvent(EventObj EvtObj)
        {
            IManInputSink Sink = m_ISystemSink;
            if (Sink == null)
                return 260;

            return Sink.OnEvent(EvtObj);
        }
        /// <summary>
        /// Media goes to the same system sink as events, but a missing sink returns 1077 here
        /// rather than 260.
        /// </summary>
        public int OnMedia(MediaObj MedObj)
        { 
            IManInputSink Sink = m_ISystemSink;
            if (Sink == null)
                return 1077;

            return Sink.OnMedia(MedObj);
        }

        #region - CMD_SERVICE_START 서비스 시작 명령 -
        /// <summary>
        /// 서비스 시작 명령을 처리
        /// </summary>
        /// <param name="ReqObj"></param>
        /// <returns></returns>
        public int Req_ServiceStart(RequestObj ReqObj)
        {
            // A start on a running service stops it first, so the command acts as a restart. In
            // every case the reply is sent only after StartService returns.
            if (m_nStatus == SERVICE_STATUS.STARTED)
            {
                StopService();
            }
            StartService();
            return OnResponseEx(ReqObj);
        }
        #endregion

        #region - CMD_SERVICE_STOP 서비스 중지 명령 -
        /// <summary>
        /// 서비스 중지 명령을 처리
        /// </summary>
        /// <param name="ReqObj"></param>
        /// <returns></returns>
        public int Req_ServiceStop(RequestObj ReqObj)
        {
            // The service is stopped before the reply is sent, whatever state it was in.
            StopService();
            return OnResponseEx(ReqObj);
        }
        #endregion

        #region - CMD_LOG_QUERY Log 검색 -
        /// <summary>
        /// Log 검색.
        /// </summary>
        public RequestObj Req_LogQuery(RequestObj ReqObj)
        {
            // Returns the RequestObj so it can serve as a background delegate, and returns null
            // when the first item is null. A first item of any other type throws on the cast.
            LogQuery LogQueryObj = (LogQuery)ReqObj.m_lstData[0];
            if (LogQueryObj == null)
            {
                return null; //error;
            }

            int nRes = 0;

            // For UTC queries both bounds are converted with ToUniversalTime before the query. A
            // Local or Unspecified DateTime is shifted by the machine's offset, and a Utc one is
            // left as is.
            if (LogQueryObj.m_nTimeType == CONFIRM_TIME_TYPE.UTC_TIME)
            {
                LogQueryObj.m_tStart = LogQueryObj.m_tStart.ToUniversalTime();
                LogQueryObj.m_tEnd = LogQueryObj.m_tEnd.ToUniversalTime();
            }

            // The query is keyed by the object's m_nSMKey, and LogQueryObj is passed by ref. The
            // int result is stored as the response code, but no reply is sent here; the async
            // callback does that.
            nRes = m_WebSrvManager.LogQueryExecute(LogQueryObj.m_nSMKey, ref LogQueryObj);
            ReqObj.m_nResCode = (RES_CODE)nRes;
            return ReqObj;
        }
        #endregion

        #region - Req_TransferLog: 보고 라인 로그 전송 -
        /// <summary>
        /// 보고 라인 로그전송.
        ///  Status : CMS 전송 대기 인 Log 전송
        /// </summary>
        /// <param name="ReqObj"></param>
        /// <returns></returns>
        public int Req_TransferLog(RequestObj ReqObj)
        {
            // Sends only logs waiting for CMS transfer. The result of SendTransferLog is not
            // checked, and m_nResCode is left as received. Other statuses and a null first item
            // return 0 without a response.
            Log Obj = (Log)ReqObj.m_lstData[0];

            if (Obj == null)
            {
                return 0;
            }

            if (Obj.m_nStatus == CONFIRM_STATUS.CMS_WAIT)
            {
                m_WebSrvManager.SendTransferLog(Obj);

                return OnResponseEx(ReqObj);
            }
            return 0;
        }
        #endregion

        #region -Req_ConfirmLog: 보고 라인 확인 -
        /// <summary>
        /// 보고 라인 확인.
        /// 1. SMKey 를기준으로 CMS 확인 로그 전송.
        /// 2. 성공시 확인 시간 설정.
        /// </summary>
        /// <param name="ReqObj"></param>
        /// <returns></returns>
        public int Req_ConfirmLog(RequestObj ReqObj)
        {
            // Acts only on logs with status CONFIRM, and a null first item or any other status
            // returns 0 without a reply. FindSMKey maps the log's Uuid to the device Guid passed
            // to SendConfirmLog. SendConfirmLog fills UtcTime by ref.
            int nRes = 0;
            Log Obj = (Log)ReqObj.m_lstData[0];
            if (Obj == null)
            {
                return 0;
            }

            if (Obj.m_nStatus == CONFIRM_STATUS.CONFIRM)
            {
                ulong UtcTime = 0;
                Guid nDeviceUID = FindSMKey(Obj.Uuid);
                //서버에 요청.
                nRes = m_WebSrvManager.SendConfirmLog(nDeviceUID, Obj,ref UtcTime);

                if (nRes == (int)RES_CODE.SUCCESS)
                {
                    // The confirm time is set only on success. The ulong time from the server is
                    // cast to Int64 and converted with DateTimeKind.Local into m_tConfirmTime on
                    // the caller's Log object.
                    Obj.m_tConfirmTime = CommUtil.ConvertTimeTToDateTime((Int64)UtcTime, DateTimeKind.Local);
                }

                // A response is sent whether or not the server accepted the confirm, with the
                // result in m_nResCode.
                ReqObj.m_nResCode = (RES_CODE)nRes;
                return OnResponseEx(ReqObj);
            }
            return 0;
        }
        #endregion

        #region - CMD_LOG_INSERT Log 저장 -
        /// <summary>
        /// Sub-command DDNS_TEST_VMS tests the VMS channel type, and every other sub-command tests
        /// the CMS one. A result of 0 sets m_bStatus true and any other value sets it false.
        /// m_nResCode is not changed, so the pass or fail result travels only in the DdnsTest item.
        /// </summary>
        public RequestObj Req_DdnsTest(RequestObj ReqObj)
        {
            DdnsTest obj = (DdnsTest)ReqObj.m_lstData[0];

            int nRes = 0; 

            CHANNEL_TYPE eType = ReqObj.m_nSubCommand == SUB_REQ_TYPE.DDNS_TEST_VMS ? CHANNEL_TYPE.CHANNEL_DDNS_VMS : CHANNEL_TYPE.CHANNEL_DDNS_CMS;
            
            nRes = m_WebSrvManager.DdnsTest(eType,obj.Uuid,obj.m_strAddress, obj.m_nPort, obj.m_strDdnsID);

            obj.m_bStatus = nRes == 0 ? true : false;

            return ReqObj;
        }

        /// <summary>
        /// Looks only at the first log and routes it by status. CONFIRM goes to Req_ConfirmLog and
        /// CMS_WAIT to Req_TransferLog. DEVICE_CONFIRM, any other status and a null item return 0
        /// without a reply.
        /// </summary>
        public int Req_UpdateLog(RequestObj ReqObj)
        {
            //하나씩만 처리.
            Log Obj = (Log)ReqObj.m_lstData[0];

            if (Obj == null)
            {
                return 0;
            }

            //표시
            if (Obj.m_nStatus == CONFIRM_STATUS.CONFIRM)
            {
                return Req_ConfirmLog(ReqObj);
            }
            else if (Obj.m_nStatus == CONFIRM_STATUS.DEVICE_CONFIRM)
            {
                return 0;
            }
            else if (Obj.m_nStatus == CONFIRM_STATUS.CMS_WAIT)
            {
                return Req_TransferLog(ReqObj);
            }
            return 0;
        }

        /// <summary>
        /// 보고 라인 저장 
        /// 1. 보고라인 루틴에서만 Uuid Log type 설정.
        /// 2. 보고 라인시 유의 사항 로그타입은 Suv command 를 따름.
        /// </summary>
        /// <param name="ReqObj"></param>
        /// <returns></returns>
        public int Req_InsertLog(RequestObj ReqObj)
        {
            // Every item in m_lstData must be a Log, or the foreach cast throws. Logs whose status
            // is CONFIRM are skipped. Every other log is sent once, and the return is the last
            // non-zero send result, or 0 for an empty list.
            int nRes = 0;
            int nFailRes = 0;
            foreach (Log obj in ReqObj.m_lstData)
            {
                // Master 일때만 루틴을 탄다 .
                // Update 문이 발생하지 않기 때문에 
                if (obj.m_nStatus != CONFIRM_STATUS.CONFIRM)
                {
                    // The time string is the decimal form of ConvertDateTimeToTimeT applied to the
                    // UTC form of m_tLocalTime. It is built once and passed to whichever send call
                    // is chosen below.
                    string strLocalTime = string.Format("{0}", 
                        CommUtil.ConvertDateTimeToTimeT(obj.m_tLocalTime.ToUniversalTime()));

                    // The status is overwritten before sending, so every log sent here goes out as
                    // CMS_WAIT. The caller's Log objects keep that new status afterwards.
                    obj.m_nStatus = CONFIRM_STATUS.CMS_WAIT;
                    // The two SMART disk threshold types are tested before any range. They are
                    // sent in the SMART range with m_DeviceUuid and obj.Uuid in the two id slots,
                    // where other types pass the log's id and m_nLogInUserUID.
                    if (obj.m_nType == LOG_TYPE.LOG_SMART_WARN_DISK_AVAILABLE_THRESHOLD || 
                        obj.m_nType == LOG_TYPE.LOG_SMART_CRITIC_DISK_AVAILABLE_THRESHOLD)
                    {
                        nRes = m_WebSrvManager.SendCMSLog((uint)obj.m_nType, (ulong)LOG_RANGE_VALUE.LOG_SUB_SMART, obj.m_DeviceUuid, obj.Uuid,
                                  obj.m_strName, obj.m_strUser, obj.m_strKeyword, obj.m_strDescription,
                                  strLocalTime,                                  
                                  (ulong)obj.m_nStatus, (ulong)obj.m_nResCode);
                    }
                    else if ((uint)obj.m_nType > (uint)LOG_RANGE_VALUE.LOG_SUB_SYSTEM  && (uint)obj.m_nType < (uint)LOG_RANGE_VALUE.LOG_SUB_AUDIT)
                    {
                        // These record-rate and transfer-rate threshold types pass m_DeviceUuid as
                        // the target id. All other system types pass obj.Uuid.
                        if (obj.m_nType == LOG_TYPE.LOG_SYS_MAXIMUM_RECORD_RATE || 
                            obj.m_nType == LOG_TYPE.LOG_SYS_MAXIMUM_TRANSFER_RATE ||
                            obj.m_nType == LOG_TYPE.LOG_SYS_MEDIAGATEWAY_RECORD_THRESHOLD || 
                            obj.m_nType == LOG_TYPE.LOG_SYS_MEDIAGATEWAY_TRANSFER_THRESHOLD ||
                            obj.m_nType == LOG_TYPE.LOG_SYS_SVS_RECORD_THRESHOLD || 
                            obj.m_nType == LOG_TYPE.LOG_SYS_SVS_TRANSFER_THRESHOLD || 
                            obj.m_nType == LOG_TYPE.LOG_AGT_MAXIMUM_RECORD_RATE
                            )
                        {
                            nRes = m_WebSrvManager.SendCMSLog((uint)obj.m_nType, (ulong)LOG_RANGE_VALUE.LOG_SUB_SYSTEM, obj.m_DeviceUuid, m_nLogInUserUID,
                                      obj.m_strName, obj.m_strUser, obj.m_strKeyword, obj.m_strDescription,
                                      strLocalTime,                                      
                                      (ulong)obj.m_nStatus, (ulong)obj.m_nResCode);
                        }
                        else {
                            nRes = m_WebSrvManager.SendCMSLog((uint)obj.m_nType, (ulong)LOG_RANGE_VALUE.LOG_SUB_SYSTEM, obj.Uuid, m_nLogInUserUID,
                                      obj.m_strName, obj.m_strUser, obj.m_strKeyword, obj.m_strDescription,
                                      strLocalTime,                                      
                                      (ulong)obj.m_nStatus, (ulong)obj.m_nResCode);
                        }
                    }
                    else if ((uint)obj.m_nType > (uint)LOG_RANGE_VALUE.LOG_SUB_OPERATE && (uint)obj.m_nType < (uint)LOG_RANGE_VALUE.LOG_SUB_SYSTEM)
                    {
                        // Operation types from LOG_OPR_START_ALL to LOG_OPR_END_PLAYBACK inclusive
                        // go through SendUserLog and carry m_strLogMsg. The other operation types
                        // go through SendCMSLog with m_strDescription.
                        if (obj.m_nType >= LOG_TYPE.LOG_OPR_START_ALL && obj.m_nType <= LOG_TYPE.LOG_OPR_END_PLAYBACK)
                        {
                            nRes = m_WebSrvManager.SendUserLog((uint)obj.m_nType, (ulong)LOG_RANGE_VALUE.LOG_SUB_OPERATE, obj.Uuid, m_nLogInUserUID,
                                      obj.m_strName, obj.m_strUser, obj.m_strKeyword, obj.m_strLogMsg,
                                      strLocalTime,
                                      (ulong)obj.m_nStatus, (ulong)obj.m_nResCode);
                        }
                        else 
                        { 
                            nRes = m_WebSrvManager.SendCMSLog((uint)obj.m_nType, (ulong)LOG_RANGE_VALUE.LOG_SUB_OPERATE, obj.Uuid, m_nLogInUserUID,
                                      obj.m_strName, obj.m_strUser, obj.m_strKeyword, obj.m_strDescription,
                                      strLocalTime,
                                      (ulong)obj.m_nStatus, (ulong)obj.m_nResCode);
                        }
                    }
                    else if ((uint)obj.m_nType > (uint)LOG_RANGE_VALUE.LOG_SUB_AUDIT && (uint)obj.m_nType < (uint)LOG_RANGE_VALUE.LOG_SUB_ALERT)
                    {
                        nRes = m_WebSrvManager.SendCMSLog((uint)obj.m_nType, (ulong)LOG_RANGE_VALUE.LOG_SUB_AUDIT, obj.Uuid, m_nLogInUserUID,
                                  obj.m_strName, obj.m_strUser, obj.m_strKeyword, obj.m_strDescription,
                                  strLocalTime,
                                  (ulong)obj.m_nStatus, (ulong)obj.m_nResCode);
                    }
                    else if ((uint)obj.m_nType > (uint)LOG_RANGE_VALUE.LOG_SUB_ALERT && (uint)obj.m_nType < (uint)LOG_RANGE_VALUE.LOG_SUB_ALL)
                    {
                        nRes = m_WebSrvManager.SendCMSLog((uint)obj.m_nType, (ulong)LOG_RANGE_VALUE.LOG_SUB_ALERT, obj.Uuid, m_nLogInUserUID,
                                  obj.m_strName, obj.m_strUser, obj.m_strKeyword, obj.m_strDescription,
                                  strLocalTime,
                                  (ulong)obj.m_nStatus, (ulong)obj.m_nResCode);
                    }
                    else if (obj.m_nType == LOG_TYPE.LOG_UNKNOWN)
                    {
                        return (int)RES_CODE.FAILURE;
                    }
                    else
                    {//자기검색 이 되지 않기 때문에 다 처리해버린다.
                        // Any type outside every range above is sent with LOG_SUB_ALL.
                        nRes = m_WebSrvManager.SendCMSLog((uint)obj.m_nType, (ulong)LOG_RANGE_VALUE.LOG_SUB_ALL, obj.Uuid, m_nLogInUserUID,
                                  obj.m_strName, obj.m_strUser, obj.m_strKeyword, obj.m_strDescription,
                                  strLocalTime,
                                  (ulong)obj.m_nStatus, (ulong)obj.m_nResCode);
                    }
                }
                // A later success does not hide an earlier failure.
                if (nRes != 0)
                    nFailRes = nRes;
            }
            return nFailRes;
        }
        #endregion
    }
}
