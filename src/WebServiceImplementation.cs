/*
 * Translates between the program's domain objects and a web server's REST resources, as one part
 * of the partial WebServiceImplementation class. Some methods call a typed request on the shared
 * m_WebServiceStub and turn its stub models into domain objects with ObjConverter. Others build a
 * URL from m_strHttp, m_WebServerURL, ":" and m_nV1Port and send a UTF-8 JSON body through the
 * WebServerRequest helpers. GetResult turns a raw response body into an adaptor code and is used
 * by the announcement and media gateway calls. Outcomes reach callers as AdaptorErrors codes, as
 * null instead of a list on failure, or as values written back into the objects passed in.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Drawing;
using CommonLib;
using CommonLib.Control;
using CommonLib.Channels;
using LogLib;
using WebServiceStubDll;
using Newtonsoft.Json;



namespace DllDataMan
{
    public partial class WebServiceImplementation
    {
        ///////////////////////////////////////////////////////////////
        #region Announcement control
        public int UpdateAnnouncement(AnnouncementInfo obj)
        {
            byte[] Data = null;
            string JsonData = null;
            int nRes = 0;
            // Copies the AnnouncementInfo into the wire model field by field; numeric IDs and UIDs
            // are sent as their ToString text, while dates and status pass through unchanged.
            Announcement announcement = new Announcement();

            announcement.AnnouncementID = obj.m_nAnnouncementID.ToString();
            announcement.AnnouncementTitle = obj.m_strAnnouncementTitle;
            announcement.AnnouncementDate = obj.m_strAnnouncementDate;
            announcement.InitialDate = obj.m_nInitialDate;
            announcement.InitialAuthorUID = obj.m_nInitializeAuthorUID.ToString();
            announcement.InitialAuthorName = obj.m_strInitializeAuthorName;

            // The list is created before the loop, so an announcement with no objects serializes
            // as an empty JSON array rather than null.
            announcement.AnnouncementObject = new List<AnnouncementObject>();

            for (int i = 0; i < obj.m_ltAnnouncementObj.Count; i++)
            {
                AnnouncementObject _announcementObject = new AnnouncementObject();
                _announcementObject.AuthorID = obj.m_ltAnnouncementObj[i].m_strAuthorID;
                _announcementObject.AuthorUID = obj.m_ltAnnouncementObj[i].m_nAuthorUUID.ToString();
                _announcementObject.LastUpdate = obj.m_ltAnnouncementObj[i].m_nLastUpdate;
                _announcementObject.Description = obj.m_ltAnnouncementObj[i].m_strDescription;
                _announcementObject.Status = obj.m_ltAnnouncementObj[i].m_nStautus;
                announcement.AnnouncementObject.Add(_announcementObject);
            }


           
            // The group is always created, so the body carries an AnnouncementGroup whose GroupUID
            // list holds the string form of each user group ID, in the same order as
            // m_ltUserGroupUUID.
            announcement.AnnouncementGroup = new AnnouncementGroup();
            announcement.AnnouncementGroup.GroupUID = new List<string>();
            for (int i = 0; i < obj.m_AnnouncementGroup.m_ltUserGroupUUID.Count; i++)
            {
                announcement.AnnouncementGroup.GroupUID.Add(obj.m_AnnouncementGroup.m_ltUserGroupUUID[i].ToString());
            }


            // The announcement ID is used twice: inside the JSON body and as the last segment of
            // the /V1/Domain/Announcement/ URL.
            JsonData = JsonConvert.SerializeObject(announcement);
            Data = Encoding.UTF8.GetBytes(JsonData);
            // JsonData is passed by ref and then given to GetResult, so after a zero return it is
            // read as the server's response body.
            nRes = WebServerRequest_JSON(m_strHttp + m_WebServerURL + ":" + m_nV1Port + "/V1/Domain/Announcement/" + obj.m_nAnnouncementID, ref JsonData, Data, true);
            // A nonzero transport code is returned unchanged here, whereas DeleteAnnouncement maps
            // the same case to ERR_ADAPTOR_NETWORK_ERROR.
            if (nRes == 0)
                return GetResult(JsonData);
            return nRes;

        }
        public int DeleteAnnouncement(AnnouncementInfo obj)
        {
            // The delete targets the same /V1/Domain/Announcement/{id} URL as UpdateAnnouncement,
            // but this overload sends no body.
            string strCmd = m_strHttp + m_WebServerURL + ":" + m_nV1Port + "/V1/Domain/Announcement/" + obj.m_nAnnouncementID;
            string strRes = null;

            int err = WebServerRequest_JSON(strCmd, ref strRes, true);
            if (err != 0)
                return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
            return GetResult(strRes);
        }
        #endregion

        ///////////////////////////////////////////////////////////////
        #region Device & Channel

        #region Device
        public List<BaseObj> SelectDeviceListByUID(List<Guid> ltUID, bool bExternal)
        {
            // Builds one flat list in which each recorder is followed directly by its channels.
            // With two recorders A and B this gives A, A's channels, B, B's channels.
            List<BaseObj> objs = new List<BaseObj>();
            List<ComponentStubModel> deviceStubs = new List<ComponentStubModel>();
            int err = (int)m_WebServiceStub.GET_DEVICE_BY_UIDLIST(ltUID, out deviceStubs);

            if (err == (int)HTTP_STATUS_CODE.OK && deviceStubs != null)
            {
                foreach (ComponentStubModel deviceStub in deviceStubs)
                {
                    //external case.
                    Recorder recorder = ObjConverter.ConvertRecorder(deviceStub);
                    // Recorders flagged as Extension are relabeled NETDECODER with EXTERNAL status
                    // before being added. Their channels are still fetched like any other
                    // recorder.
                    if (recorder.Extension)
                    {
                        recorder.RecorderType = RECORDER_TYPE.NETDECODER;
                        recorder.Status = ENTITY_STATUS.EXTERNAL;
                    }

                    objs.Add(recorder);
                    BaseChannel channel = null;

                    List<BaseObj> objs_channel = new List<BaseObj>();
                    List<ChannelStubModel> channel_stubs = new List<ChannelStubModel>();
                    // One channel request is made per recorder. If it fails, the recorder stays in
                    // the result without channels and the loop goes on to the next device.
                    HTTP_STATUS_CODE code = m_WebServiceStub.GET_CHANNELV2_LIST(recorder.Uuid.ToString(), out channel_stubs);
                    if (code == HTTP_STATUS_CODE.OK)
                    {
                        foreach (ChannelStubModel channelStub in channel_stubs)
                        {
                            // Only camera, sensor, relay and POS channels are converted. A channel
                            // of any other type is dropped. Each kept channel gets the recorder's
                            // Uuid as ParentUuid so callers can regroup the flat list.
                            if (channelStub.type == (long)EntityType.Camera)
                            {
                                channel = ObjConverter.convertCamera(channelStub);
                                channel.ParentUuid = recorder.Uuid;
                                objs_channel.Add(channel);
                            }
                            else if (channelStub.type == (long)EntityType.Sensor)
                            {
                                channel = ObjConverter.convertSensor(channelStub);
                                channel.ParentUuid = recorder.Uuid;
                                objs_channel.Add(channel);
                            }
                            else if (channelStub.type == (long)EntityType.Relay)
                            {
                                channel = ObjConverter.convertRelay(channelStub);
                                channel.ParentUuid = recorder.Uuid;
                                objs_channel.Add(channel);
                            }
                            else if (channelStub.type == (long)EntityType.Pos)
                            {
                                channel = ObjConverter.convertEpos(channelStub);
                                channel.ParentUuid = recorder.Uuid;
                                objs_channel.Add(channel);
                            }
                        }
                        // Channels are appended only after the whole channel list is converted,
                        // which keeps them directly behind their own recorder.
                        objs.AddRange(objs_channel);
                    }
                }
            }

            return objs;
        }

        #endregion
        #endregion

        //////////////////////////////////////////////////////////////
        #region Recording Schedule

        public int InsertRecordSchedule(BaseObj Obj, ref Guid nUID)
        {            
            // Obj must be a RecordSchedule; any other BaseObj makes the cast throw
            // InvalidCastException before a request is sent.
            RecordScheduleListStubModel _stubSend = ObjConverter.convert((RecordSchedule)Obj);
            RecordScheduleListStubModel _stubReceive = new RecordScheduleListStubModel();
            HTTP_STATUS_CODE Res = m_WebServiceStub.POST_RECORDING_SCHEDULE(_stubSend, out _stubReceive);
            if (Res == HTTP_STATUS_CODE.OK)
            {
                // The server's ID for the new schedule is read from the first entry of the
                // response list. It is written both to the ref nUID and to the object's own Uuid,
                // so the caller's object matches the server afterwards.
                nUID = new Guid(_stubReceive.RecordingSchedule[0].UID);
                ((RecordSchedule)Obj).Uuid = nUID;
                return AdaptorErrors.ERR_ADAPTOR_SUCCESS;
            }
            else
                return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
        }
        public List<BaseObj> SelectRecordScheduleList()
        {
            HTTP_STATUS_CODE Res = HTTP_STATUS_CODE.OK;
            List<BaseObj> objList = new List<BaseObj>();
            RecordScheduleListStubModel stub = new RecordScheduleListStubModel();

            Res = m_WebServiceStub.GET_RECORDING_SCHEDULE_LIST(out stub);
            if (Res == HTTP_STATUS_CODE.OK)
            {
                // On success the converted schedules are returned as BaseObj. On a non-OK status
                // the caller receives null, not an empty list.
                List<RecordSchedule> recordScheduleList = ObjConverter.ConvertRecordScheduleList(stub);
                objList.AddRange(recordScheduleList);
                return objList;
            }
            else
                return null;
        }

        public int UpdateRecordSchedule(BaseObj Obj)
        {

            HTTP_STATUS_CODE Res = HTTP_STATUS_CODE.OK;
            // The update goes to the schedule identified by Obj.Uuid, so that value must already
            // come from the server, for example from InsertRecordSchedule.
            RecordScheduleListStubModel _stubSend = ObjConverter.convert((RecordSchedule)Obj);

            Res = m_WebServiceStub.PUT_RECORDING_SCHEDULE(Obj.Uuid, _stubSend);
            if (Res == HTTP_STATUS_CODE.OK)
            {
                return AdaptorErrors.ERR_ADAPTOR_SUCCESS;
            }
            else
                return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
        }
        #endregion

        //////////////////////////////////////////////////////////////
        #region Event Types

        public int InsertEventType(ref EventInfo Obj)
        {

            HTTP_STATUS_CODE err = HTTP_STATUS_CODE.OK;
            // Obj is passed by ref so the event type number assigned by the server can be written
            // back into m_nLogType.
            EventTypeListStubModel _stubSend = ObjConverter.convert(Obj);


            EventTypeListStubModel _stubReceive = new EventTypeListStubModel();


            err = m_WebServiceStub.POST_EVENT_TYPE(_stubSend, out _stubReceive);
            if (err == HTTP_STATUS_CODE.OK)
            {
                // The first returned event type's value becomes the caller's LOG_TYPE. An OK
                // status with a null body is still reported as a network error.
                if (_stubReceive != null)
                    Obj.m_nLogType = (LOG_TYPE)_stubReceive.EventType[0].value;
                else return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
            }
            else
                return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;

            return AdaptorErrors.ERR_ADAPTOR_SUCCESS;
        }
        public List<EventInfo> SelectEventTypeList()
        {
            // Returns null on any non-OK status, so callers must tell null (failure) apart from an
            // empty list (no event types).
            HTTP_STATUS_CODE err = HTTP_STATUS_CODE.OK;
            EventTypeListStubModel stub = new EventTypeListStubModel();
            err = m_WebServiceStub.GET_EVENT_TYPE_LIST(out stub);
            if (err == HTTP_STATUS_CODE.OK)
            {
                return ObjConverter.ConvertEventInfoList(stub);
            }
            else
                return null;
        }

        public List<EventInfo> SelectEventType(uint nLogUID)
        {
            HTTP_STATUS_CODE err = HTTP_STATUS_CODE.OK;
            EventTypeListStubModel stub = new EventTypeListStubModel();
            // Fetches the event type(s) for the one log UID, but the result is still a list
            // because it goes through the same converter as SelectEventTypeList.
            err = m_WebServiceStub.GET_EVENT_TYPE(nLogUID, out stub);
            if (err == HTTP_STATUS_CODE.OK)
            {
                return ObjConverter.ConvertEventInfoList(stub);
            }
            else
                return null;
        }

        public int UpdateEventType(EventInfo Obj)
        {
            HTTP_STATUS_CODE err = HTTP_STATUS_CODE.OK;
            // Sends a single event type through PUT_EVENT_TYPE, while UpdateEventTable below sends
            // a whole EventTable through PUT_EVENT_TYPE_ALL.
            EventTypeListStubModel _stubSend = ObjConverter.convert(Obj);
            err = m_WebServiceStub.PUT_EVENT_TYPE(_stubSend);
            if (err == HTTP_STATUS_CODE.OK)
            {
                return AdaptorErrors.ERR_ADAPTOR_SUCCESS;
            }
            else
                return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
        }

        public int UpdateEventTable(EventTable Obj)
        {
            HTTP_STATUS_CODE err = HTTP_STATUS_CODE.OK;
            // The EventTable is converted to the same EventTypeListStubModel shape as a single
            // EventInfo, so both updates share one wire type.
            EventTypeListStubModel _stubSend = ObjConverter.convert(Obj);

            err = m_WebServiceStub.PUT_EVENT_TYPE_ALL(_stubSend);
            if (err == HTTP_STATUS_CODE.OK)
            {
                return AdaptorErrors.ERR_ADAPTOR_SUCCESS;
            }
            else
                return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
        }
        #endregion


        ///////////////////////////////////////////////////////////////
        #region License
        public List<License> SelectLicense()
        {
            LicenseListStubModel licenseInfoStub = new LicenseListStubModel();
            HTTP_STATUS_CODE err = m_WebServiceStub.GET_LICENSE_LIST(out licenseInfoStub);
            // The stub is converted before the status is checked. On failure the converted list is
            // discarded and null is returned.
            List<License> licenseList = ObjConverter.ConvertLicenseList(licenseInfoStub);
            if (err != HTTP_STATUS_CODE.OK)
            {
                return null;
            }

            return licenseList;
        }

        #endregion

        ///////////////////////////////////////////////////////////////
        #region SSL

        public int SelectSSLInformation(SSLInformation sslInfo)
        {

            // The request uses the certificate status URL with no body. The response text is
            // expected to be a bare number that becomes m_nOption.
            string strCmd = m_strHttp + m_WebServerURL + ":" + m_nV1Port + "/V1/Domain/certificate/status";
            string jsonString = null;

            int err = WebServerRequest(strCmd, ref jsonString, false);
            // A response that is not an unsigned integer makes uint.Parse throw rather than return
            // an error code. On success err is still 0, which is returned as the result.
            if (err == 0)
            {
                if (jsonString != null)
                    sslInfo.m_nOption = uint.Parse(jsonString);
                else
                    return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
            }
            else
                return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;

            return err;
        }

        public uint UpdateSSLInformation(SSLInformation sslInfo)
        {
            string strCmd = "";
            // Only options 0, 1 and 2 map to a request, each passed as the enable query value. Any
            // other value returns 0 at once and sends nothing.
            if (sslInfo.m_nOption == 0)
                strCmd = m_strHttp + m_WebServerURL + ":" + m_nV1Port + "/V1/Domain/certificate?enable=0";
            else if(sslInfo.m_nOption ==1)
                strCmd = m_strHttp + m_WebServerURL + ":" + m_nV1Port + "/V1/Domain/certificate?enable=1";
            else if (sslInfo.m_nOption == 2)
                strCmd = m_strHttp + m_WebServerURL + ":" + m_nV1Port + "/V1/Domain/certificate?enable=2";
            else
                return 0;


            // A fixed non-JSON body is sent. The option itself travels only in the query string.
            string JsonBody = "SSL";
            byte[] Data = Encoding.UTF8.GetBytes(JsonBody);
            string strRes = null;
            // The helper's int result is cast to uint, so a negative code would come back as a
            // large unsigned value.
            return (uint)WebServerRequest_SSLOption(strCmd, ref strRes, Data, true);
        }

        #endregion


        ///////////////////////////////////////////////////////////////
        #region license

        public int UpdateLicense(License licenseInfo)
        {
            // The license is sent as a type configuration rather than through a license-specific
            // request.
            TypeConfigStubModel configStub = ObjConverter.ConvertLicenseToTypeConfig(licenseInfo);

            HTTP_STATUS_CODE err = m_WebServiceStub.PUT_TYPE_CONFIG(3, configStub);//3 is license type     
            if (err == HTTP_STATUS_CODE.OK)
            {
                return AdaptorErrors.ERR_ADAPTOR_SUCCESS;
            }
            return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
        }

        #endregion


        #region Change Mediagateway

        public int ChangeMediagateway(ChangeMediagatewayInfo changeMediagatewayInfo)
        {
            byte[] Data = null;
            // The mapping built from the request info is serialized as the JSON body. The target
            // gateway's Uuid is also placed in the URL path.
            MediaGatewayMappingStubModel mediaGatewayMapping = ObjConverter.ConvertMediaGatewayMapping(changeMediagatewayInfo);
            string JsonBody = JsonConvert.SerializeObject(mediaGatewayMapping);
            Data = Encoding.UTF8.GetBytes(JsonBody);
            string JsonData = null;
            int nRes = 0;


            // Uses the plain WebServerRequest helper with false as the last flag, unlike the
            // announcement calls, which use the _JSON helper with true.
            nRes = WebServerRequest(m_strHttp + m_WebServerURL + ":" + m_nV1Port + "/v2/components/" + changeMediagatewayInfo.m_NewMediagatewayUuid.ToString() + "/assign_device", ref JsonData, Data, false);
            if (nRes == 0)
            {
                // The server's result body decides: "OK" or a success RESULT.
                nRes = GetResult(JsonData);
            }
            else
                nRes = AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
            return nRes;
        }
        

        
        #region Camera Mask

        public int UpdateCameraMask(CameraMask cameraMaskInfo)
        {
            // Each mask is flattened into one '*'-separated string of ten numbers. GetCameraMask
            // parses this same format back.
            List<string> maskList = new List<string>();
            if (cameraMaskInfo.m_ltMask != null)
            {
                foreach (MaskRect mask in cameraMaskInfo.m_ltMask)
                {
                    string maskInfo = "{0}*{1}*{2}*{3}*{4}*{5}*{6}*{7}*{8}*{9}";
                    // Field order is x0*y0*x1*y1*x2*y2*x3*y3*height*width. For example, a
                    // rectangle at (10,20),(30,20),(30,40),(10,40) on a 640x480 source becomes
                    // "10*20*30*20*30*40*10*40*480*640". Each MaskRect must hold at least four
                    // points, or the indexing throws.
                    string strmask = string.Format(maskInfo, new object[]{ mask.m_lstPoints[0].X, mask.m_lstPoints[0].Y, mask.m_lstPoints[1].X, mask.m_lstPoints[1].Y, mask.m_lstPoints[2].X,
                        mask.m_lstPoints[2].Y, mask.m_lstPoints[3].X, mask.m_lstPoints[3].Y,mask.sizeOrg.Height,mask.sizeOrg.Width });

                    maskList.Add(strmask);
                }
            }
            // A null m_ltMask still sends a request, with an empty JSON array as its body.
            string JsonBody = JsonConvert.SerializeObject(maskList);
            byte[] Data = Encoding.UTF8.GetBytes(JsonBody);
            string JsonData = null;
            int nRes = 0;

            nRes = WebServerRequest(m_strHttp + m_WebServerURL + ":" + m_nV1Port + "/v2/components/" + cameraMaskInfo.ParentUuid + "/channels/"+cameraMaskInfo.Uuid +"/mask", ref JsonData, Data,true);
            // Only the transport code is returned; the response body in JsonData is not passed
            // through GetResult.
            return nRes;
        }

        public int GetCameraMask(ref CameraMask cameraMaskInfo)
        {
            // Reads from the same components/{parent}/channels/{channel}/mask URL that
            // UpdateCameraMask writes to, so ParentUuid and Uuid must both be set on the object
            // passed in.
            string strCmd = m_strHttp + m_WebServerURL + ":" + m_nV1Port + "/v2/components/" + cameraMaskInfo.ParentUuid + "/channels/" + cameraMaskInfo.Uuid + "/mask";
            string JsonData = null;
            int nRes = WebServerRequest(strCmd, ref JsonData, false);
            if (nRes != 0)
            {
                return nRes;
            }

            // The body is expected to be a JSON array of strings in the format that
            // UpdateCameraMask writes.
            List<string> maskList = JsonConvert.DeserializeObject <List<string>>(JsonData);
            // Existing masks on the caller's object are replaced, not merged. m_ltMask must
            // already be non-null here.
            cameraMaskInfo.m_ltMask.Clear();

            foreach (string maskString in maskList)
            {
                MaskRect maskTemp = new MaskRect();
                string[] fields = maskString.Split('*');
                

                // Strings with fewer than ten fields are skipped without an error. Fields after
                // the tenth are ignored. A non-numeric field makes int.Parse throw.
                if (fields != null && fields.Length > 9)
                {
                    Point point0 = new Point(int.Parse(fields[0]), int.Parse(fields[1]));
                    maskTemp.m_lstPoints.Add(point0);

                    Point point1 = new Point(int.Parse(fields[2]), int.Parse(fields[3]));
                    maskTemp.m_lstPoints.Add(point1);

                    Point point2 = new Point(int.Parse(fields[4]), int.Parse(fields[5]));
                    maskTemp.m_lstPoints.Add(point2);

                    Point point3 = new Point(int.Parse(fields[6]), int.Parse(fields[7]));
                    maskTemp.m_lstPoints.Add(point3);

                    // Height comes before width, matching the order in which UpdateCameraMask
                    // writes sizeOrg.
                    maskTemp.sizeOrg.Height = int.Parse(fields[8]);
                    maskTemp.sizeOrg.Width = int.Parse(fields[9]);
                    cameraMaskInfo.m_ltMask.Add(maskTemp);
                }
            }

            return nRes;
        }
        #endregion
        #endregion

        #region oid

        public int CheckRegistration(ref Guid Uuid, byte[] btOID)
        {
            string strOID = "";
            // The raw OID bytes are turned into their string form by CommUtil before they are
            // posted.
            CommUtil.ConvertbyteOIDTostrOID(ref strOID, btOID);

            ComponentStatusStubModel postStub = new ComponentStatusStubModel();
            postStub.oid = strOID;

            RegisterResStubModel stub = null;
            int result = (int)m_WebServiceStub.POST_COMPONENT_STATUS(postStub, out stub);
            // Success needs an OK status, a response body and a UID in it. That UID becomes the
            // caller's Uuid, and any missing part gives a network error with Uuid left unchanged.
            if (result == (int)HTTP_STATUS_CODE.OK && stub != null && stub.UID!=null)
            {
                Uuid = new Guid(stub.UID);
                return AdaptorErrors.ERR_ADAPTOR_SUCCESS;
            }
            else
                return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
        }
        #endregion

        #region Log in
        public int GetApproval(LogInInfo loginInfo)
        {
            int err = 0;
            try
            {
                uint nLogInFailCnt = 0;
                // Length limits are checked before any request: an ID over 64 characters returns
                // 4096 and a password over 32 returns 4097. A null ID or password throws here and
                // the catch below turns it into a network error.
                if (loginInfo.m_strID.Length > 64)
                {
                    return 4096;
                }
                if (loginInfo.m_strPassword.Length > 32)
                {
                    return 4097;
                }

                byte[] btBody = null;

                string retJsonData = "";
                // The request body is null, and the failure counter filled by the helper is local,
                // so it is dropped when the method returns.
                err = WebServerLogInRequest(m_strHttp + m_WebServerURL + ":" + m_nV1Port + "/V1/Session/approval", ref retJsonData, btBody, false, ref nLogInFailCnt);
            }
            catch (Exception ex)
            {
                // Any exception from the checks or the request is logged to the adaptor log and
                // reported to the caller as a network error.
                LogManager.OutputDebugString(LogManager.MT_ERROR, this, String.Format("[CONSOLE]{0}  : {1} ", "LogInRequest function exception", ex.Message), SUB_LOG_TYPE.ADAPTOR_LOG);
                return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
            }
            return err;
        }
        #endregion

        #region Result

        public int GetResult(string jsonData)
        {
            // A literal "OK" body counts as success without parsing. Any other text must be JSON
            // carrying a RESULT field.
            if (jsonData == "OK")
                return AdaptorErrors.ERR_ADAPTOR_SUCCESS;
            // Only a RESULT equal to WEB_ERROR_SUCCESS maps to success. Every other RESULT value
            // becomes ERR_ADAPTOR_NETWORK_ERROR, so the server's specific code is not passed on.
            ResultStubModel result = JsonConvert.DeserializeObject<ResultStubModel>(jsonData);
            if (result.RESULT == (int)WEB_ERRORS.WEB_ERROR_SUCCESS)
            {
                return AdaptorErrors.ERR_ADAPTOR_SUCCESS;
            }
            return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;        
        }

        #endregion


        #region User Site

        public int SelectSiteAssignInfo(Guid siteGuid, ref List<AssignStubModel> list) // V2 API
        {
            // list is passed straight through as the stub's out parameter, so it is overwritten
            // whether or not the call succeeds.
            HTTP_STATUS_CODE Res = m_WebServiceStub.GET_SITE_ASSIGN(siteGuid, out list);

            if (Res == HTTP_STATUS_CODE.OK)
                return AdaptorErrors.ERR_ADAPTOR_SUCCESS;
            else
                return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
        }
        #endregion

        #region UserGroup Assign

        public int SelectUserGroupAssignInfo(Guid userGroupGuid, ref List<AssignStubModel> list) // V2 API
        {
            // As with site assignments, the caller's list is replaced by whatever the stub sets,
            // even on failure.
            HTTP_STATUS_CODE Res = m_WebServiceStub.GET_USERGROUP_ASSIGN(userGroupGuid, out list);

            if (Res == HTTP_STATUS_CODE.OK)
                return AdaptorErrors.ERR_ADAPTOR_SUCCESS;
            else
                return AdaptorErrors.ERR_ADAPTOR_NETWORK_ERROR;
        }
        #endregion

        //////////////////////////////////////////////////////////////
        #region Decoder
        public List<BaseObj> GetSVMDecoderList(string strType, Guid Uuid)
        {
            // An empty server URL returns null before any request.
            if (m_WebServerURL.Length == 0)
                return null;

            // "total" loads the one decoder server named by Uuid together with its monitors.
            // "list" loads every decoder server under Uuid. Any other strType returns null.
            if (strType == "total")
            {
                ComponentStubModel resultStub = new ComponentStubModel();
                int nRes = (int)m_WebServiceStub.GET_COMPONENT(Uuid, out resultStub);
                if (nRes == (int)HTTP_STATUS_CODE.OK && resultStub != null)
                {
                    DecoderServer decoderServer = ObjConverter.ConvertDecoderServer(resultStub);

                    List<ChannelStubModel> channelStubList = new List<ChannelStubModel>();

                    // If the channel request fails, the server is still returned, just without
                    // monitors.
                    nRes = (int)m_WebServiceStub.GET_CHANNELV2_LIST(decoderServer.Uuid.ToString(), out channelStubList);
                    if (nRes == (int)HTTP_STATUS_CODE.OK && channelStubList != null)
                    {
                        foreach (ChannelStubModel channelStub in channelStubList)
                        {
                            DecoderMonitor decoderMonitor = ObjConverter.ConvertDecoderMonitor(channelStub);
                            decoderMonitor.ParentUuid = decoderServer.Uuid;
                            decoderServer.m_lstDecoderMonitor.Add(decoderMonitor);
                        }

                    }
                    // A single decoder server is wrapped in a one-element list so both modes share
                    // the same return type.
                    List<BaseObj> objs = new List<BaseObj>() { decoderServer };
                    return objs;
                }
            }
            else if (strType == "list")
            {
                List<BaseObj> objs = new List<BaseObj> { };


                List<ComponentStubModel> stubListTotal = new List<ComponentStubModel>();
                // In list mode Uuid is treated as the parent whose child components are listed.
                int nRes = (int)m_WebServiceStub.GET_COMPONENTV2_LIST(Uuid.ToString(), out stubListTotal);
                if (nRes == (int)HTTP_STATUS_CODE.OK)
                {
                    if (stubListTotal != null)
                    {
                        foreach (ComponentStubModel stub in stubListTotal)
                        {
                            // Components of any other type are skipped, so only decoder servers
                            // reach the result, each with its channels converted to monitors that
                            // point back to it through ParentUuid.
                            if (stub.type == (int)EntityType.DecodeServerMonitor)
                            {
                                DecoderServer decoderServer = ObjConverter.ConvertDecoderServer(stub);

                                List<ChannelStubModel> channelStubList = new List<ChannelStubModel>();

                                nRes = (int)m_WebServiceStub.GET_CHANNELV2_LIST(decoderServer.Uuid.ToString(), out channelStubList);
                                if (nRes == (int)HTTP_STATUS_CODE.OK && channelStubList != null)
                                {
                                    foreach (ChannelStubModel channelStub in channelStubList)
                                    {
                                        DecoderMonitor decoderMonitor = ObjConverter.ConvertDecoderMonitor(channelStub);
                                        decoderMonitor.ParentUuid = decoderServer.Uuid;
                                        decoderServer.m_lstDecoderMonitor.Add(decoderMonitor);
                                    }

                                }
                                objs.Add(decoderServer);
                            }
                        }
                    }
                    // An OK status with a null component list returns an empty list, not null.
                    return objs;
                }
            }

            // Reached for an unknown strType or when the first component request fails.
            return null;
        }
        #endregion

        //////////////////////////////////////////////////////////////

        #region videoWall

        public List<BaseObj> GetWallList(string strType, Guid Uuid)
        {
            // Only the "total" mode is handled; any other strType falls through to null.
            if (m_WebServerURL == null || m_WebServerURL.Length == 0)
                return null;
            int nRes = 0;

            if (strType == "total")
            {
                List<BaseObj> videowall = new List<BaseObj>();
                ComponentStubModel resultStub = new ComponentStubModel();
                nRes = (int)m_WebServiceStub.GET_COMPONENT(Uuid, out resultStub);
                if (nRes == (int)HTTP_STATUS_CODE.OK && resultStub != null)
                {
                    VideoWall _videoWall = ObjConverter.ConvertStubModelToVideoWall(resultStub);
                    List<ChannelStubModel> stubList = new List<ChannelStubModel>();

                    // The channels of the wall are fetched using the same Uuid that identifies the
                    // wall component.
                    nRes = (int)m_WebServiceStub.GET_CHANNELV2_LIST(Uuid.ToString(), out stubList);
                    // Unlike the decoder lookup, a failed channel request here returns null for
                    // the whole wall instead of a wall without monitors.
                    if (nRes == (int)HTTP_STATUS_CODE.OK)
                    {
                        foreach (var stub in stubList)
                        {
                            WallMonitor _wallMonitor = ObjConverter.ConvertStubModelToWallMonitor(stub);
                            // Every monitor's ParentUuid is set to the requested wall Uuid.
                            _wallMonitor.ParentUuid = Uuid;

                            _videoWall.m_lstWallMonitor.Add(_wallMonitor);
                        }
                        videowall.Add(_videoWall);
                        return videowall;
                    }
                    else
                        return null;


                }
                else
                    return null;
            }
            return null;
        }
        public List<BaseObj> GetWallLayoutList(string strType, Guid ParentUuid, Guid Uuid)
        {
            if (m_WebServerURL == null || m_WebServerURL.Length == 0)
                return null;
            int nRes = 0;

            // "list" returns every layout under Uuid. "total" and "single" take the same path,
            // which fetches the one layout named by ParentUuid and Uuid.
            if (strType == "list")
            {
                List<BaseObj> objs = new List<BaseObj>();

                WallLayoutListStubModel stubList = new WallLayoutListStubModel();
                // The empty string and "deep" are passed to the stub unchanged. A null response or
                // a null LayoutList is treated as failure and returns null.
                nRes = (int)m_WebServiceStub.GET_WALL_LAYOUT_LIST(Uuid.ToString(), "", "deep", out stubList);
                if (nRes == (int)HTTP_STATUS_CODE.OK && stubList != null && stubList.LayoutList != null)
                {
                    foreach (WallLayoutStubModel stub in stubList.LayoutList)
                    {
                        WallLayout wallLayout = ObjConverter.ConvertWallLayout(stub);
                        objs.Add(wallLayout);
                    }

                    return objs;
                }
                else
                    return null;
            }
            else if (strType == "total" || strType == "single")
            {
                List<BaseObj> wallLayouts = new List<BaseObj>();

                WallLayoutStubModel stub = new WallLayoutStubModel();
                // In this branch ParentUuid identifies the wall and Uuid the layout, while in list
                // mode Uuid alone is the wall.
                nRes = (int)m_WebServiceStub.GET_WALL_LAYOUT(ParentUuid.ToString(), Uuid.ToString(), "deep", out stub);
                if (nRes == (int)HTTP_STATUS_CODE.OK && stub != null)
                {
                    // The single-layout path uses ConvertStubModelToWallLayout, a different
                    // converter from the ConvertWallLayout used for list entries.
                    BaseObj wallLayout = ObjConverter.ConvertStubModelToWallLayout(stub);
                    wallLayouts.Add(wallLayout);
                    return wallLayouts;
                }
                else
                    return null;
            }
            return null;
        }
        public List<BaseObj> GetWallLayoutSeqList(string strType, Guid ParentUuid, Guid Uuid)
        {
            if (m_WebServerURL == null || m_WebServerURL.Length == 0)
                return null;
            int nRes = 0;

            // The modes follow the same pattern as GetWallLayoutList, but for sequences: "list"
            // collects all of them under Uuid, and "total"/"single" fetch one by ParentUuid and
            // Uuid.
            if (strType == "list")
            {
                List<BaseObj> objs = new List<BaseObj>();

                SequenceListStubModel stubList = new SequenceListStubModel();
                // "wall" selects wall sequences in the shared sequence request. The entries are
                // read from the response's LayoutList property.
                nRes = (int)m_WebServiceStub.GET_SEQUENCE_LIST(Uuid.ToString(), "wall", "", "deep", out stubList);
                if (nRes == (int)HTTP_STATUS_CODE.OK && stubList != null && stubList.LayoutList != null)
                {
                    foreach (SequenceStubModel stub in stubList.LayoutList)
                    {
                        WallSequence wallSequence = ObjConverter.ConvertWallLayoutSeq(stub);
                        objs.Add(wallSequence);
                    }

                    return objs;
                }
                else
                    return null;
            }
            else if (strType == "total" || strType == "single")
            {
                List<BaseObj> wallSequence = new List<BaseObj>();

                SequenceStubModel stub = new SequenceStubModel();
                nRes = (int)m_WebServiceStub.GET_SEQUENCE(ParentUuid.ToString(), Uuid.ToString(), "deep", out stub);
                if (nRes == (int)HTTP_STATUS_CODE.OK && stub != null)
                {
                    // As with layouts, a single sequence goes through a different converter from
                    // the list entries.
                    BaseObj wallSequence_stubmodel = ObjConverter.ConvertStubModelToWallSequence(stub);
                    wallSequence.Add(wallSequence_stubmodel);
                    return wallSequence;
                }
                else
                    return null;
            }
            return null;
        }

        #endregion

        //////////////////////////////////////////////////////////////
        #region monitorSpot
        public List<BaseObj> GetMonitorSpotList(string strType, Guid ParentUuid, Guid Uuid)
        {
            if (m_WebServerURL == null || m_WebServerURL.Length == 0)
                return null;
            int nRes = 0;

            // The mode handling matches the wall layout and sequence lookups: "list" gathers every
            // spot under Uuid, and "total"/"single" fetch one spot by ParentUuid and Uuid.
            if (strType == "list")
            {
                List<BaseObj> objs = new List<BaseObj>();

                SpotListStubModel stubList = new SpotListStubModel();
                // "monitor" is passed as the spot kind, together with the empty string and "deep".
                // A null SpotList is treated like a failed request.
                nRes = (int)m_WebServiceStub.GET_SPOT_LIST(Uuid.ToString(), "monitor", "", "deep", out stubList);
                if (nRes == (int)HTTP_STATUS_CODE.OK && stubList != null && stubList.SpotList != null)
                {
                    foreach (SpotStubModel stub in stubList.SpotList)
                    {
                        MonitorSpot monitorSpot = ObjConverter.ConvertMonitorSpot(stub);
                        objs.Add(monitorSpot);
                    }

                    return objs;
                }
                else
                    return null;
            }
            else if (strType == "total" || strType == "single")
            {
                List<BaseObj> monitorSpots = new List<BaseObj>();
                SpotStubModel stub = new SpotStubModel();
                nRes = (int)m_WebServiceStub.GET_SPOT(ParentUuid.ToString(), Uuid.ToString(), "deep", out stub);
                if (nRes == (int)HTTP_STATUS_CODE.OK && stub != null)
                {
                    // The single-spot path uses ConvertStubModelToMonitorSpot, while list entries
                    // use ConvertMonitorSpot.
                    BaseObj MonitorSpot_stubmodel = ObjConverter.ConvertStubModelToMonitorSpot(stub);
                    monitorSpots.Add(MonitorSpot_stubmodel);
                    return monitorSpots;
                }
                else
                    return null;
            }
            // Reached only when strType is none of "list", "total" or "single".
            return null;
        }
        #endregion
    }
}
