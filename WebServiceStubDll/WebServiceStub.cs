using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace WebServiceStubDll
{
    /// <summary>
    /// Client of the management server's web API. Each GET_/PUT_/POST_ method is one HTTP call to
    /// http://ADDRESS:PORT + route, with a JSON body, and returns the HTTP status (see
    /// HTTP_STATUS_CODE for the two non-HTTP results). The session value SESSION, when set, goes
    /// out in the "Session" header, which the server checks.
    /// A collection GET is answered with a JSON array; the list methods wrap that array into the
    /// list model. On any result other than OK an out object is null, an out list is empty and an
    /// out list model is a new model with an empty list.
    /// Routes:
    ///   /v2/components/{id}                         component (GET, PUT)
    ///   /v2/components?server={id}                  components (GET)
    ///   /v2/devices?uid={id},{id}                   components by id (GET)
    ///   /v2/components/{id}/channels[/{channel}]    channels (GET list, PUT one)
    ///   /v2/components/{id}/spots[/{spot}]          spots (GET; list takes ?type=&amp;usergroup=&amp;depth=)
    ///   /v2/components/{id}/sequences[/{sequence}]  sequences (GET; list takes ?type=&amp;usergroup=&amp;depth=)
    ///   /v2/components/{id}/layouts[/{layout}]      wall layouts (GET; list takes ?usergroup=&amp;depth=)
    ///   /v2/component_status                        registration look-up by oid (POST)
    ///   /v2/usergroups/{id}/assign, /v2/sites/{id}/assign   assignment lists (GET)
    ///   /v2/recording_schedules[/{UID}]             recording schedules (GET list, POST array, PUT one)
    ///   /v2/event_types[/{value}]                   event types (GET, POST array, PUT one, PUT array = all)
    ///   /v2/licenses                                licences (GET)
    ///   /v2/type_configs/{n}                        type configuration (PUT)
    ///   /v2/sessions                                login (POST)
    /// </summary>
    public class WebServiceStub
    {
        private const int REQUEST_TIMEOUT = 15000;

        public string ADDRESS { get; set; }
        public string PORT { get; set; }
        public string LOGIN_ID { get; set; }
        public string LOGIN_PW { get; set; }
        public string SESSION { get; set; }

        public WebServiceStub()
        {
            ADDRESS = "";
            PORT = "";
            LOGIN_ID = "";
            LOGIN_PW = "";
            SESSION = "";
        }

        #region Component & Channel

        public HTTP_STATUS_CODE GET_DEVICE_BY_UIDLIST(List<Guid> ltUID, out List<ComponentStubModel> componentList)
        {
            List<string> lstID = new List<string>();
            foreach (Guid uid in ltUID)
                lstID.Add(uid.ToString());

            return GetList("/v2/devices?uid=" + Uri.EscapeDataString(string.Join(",", lstID)), out componentList);
        }

        public HTTP_STATUS_CODE GET_COMPONENT(Guid uid, out ComponentStubModel component)
        {
            return GetObject("/v2/components/" + uid, out component);
        }

        public HTTP_STATUS_CODE GET_COMPONENTV2_LIST(string strServerUuid, out List<ComponentStubModel> componentList)
        {
            return GetList("/v2/components?server=" + Uri.EscapeDataString(strServerUuid), out componentList);
        }

        public HTTP_STATUS_CODE PUT_COMPONENT(Guid uid, ComponentStubModel component)
        {
            string strResponse;
            return Send("PUT", "/v2/components/" + uid, JsonConvert.SerializeObject(component), out strResponse);
        }

        public HTTP_STATUS_CODE GET_CHANNELV2_LIST(string strComponentUuid, out List<ChannelStubModel> channelList)
        {
            return GetList("/v2/components/" + strComponentUuid + "/channels", out channelList);
        }

        public HTTP_STATUS_CODE PUT_CHANNEL(Guid device_id, Guid channel_id, ChannelStubModel channel)
        {
            string strResponse;
            return Send("PUT", "/v2/components/" + device_id + "/channels/" + channel_id, JsonConvert.SerializeObject(channel), out strResponse);
        }

        public HTTP_STATUS_CODE POST_COMPONENT_STATUS(ComponentStatusStubModel status, out RegisterResStubModel result)
        {
            string strResponse;
            HTTP_STATUS_CODE nRes = Send("POST", "/v2/component_status", JsonConvert.SerializeObject(status), out strResponse);
            result = null;
            if (nRes == HTTP_STATUS_CODE.OK)
                nRes = ReadJson(strResponse, out result);
            return nRes;
        }

        #endregion

        #region Spot, Sequence, Wall layout

        public HTTP_STATUS_CODE GET_SPOT(string parent_id, string spot_id, string depth, out SpotStubModel spot)
        {
            return GetObject("/v2/components/" + parent_id + "/spots/" + spot_id + Query("depth", depth), out spot);
        }

        public HTTP_STATUS_CODE GET_SPOT_LIST(string device_id, string spot_type, string usergroup, string depth, out SpotListStubModel spotList)
        {
            List<SpotStubModel> lst;
            HTTP_STATUS_CODE nRes = GetList("/v2/components/" + device_id + "/spots" + Query("type", spot_type, "usergroup", usergroup, "depth", depth), out lst);
            spotList = new SpotListStubModel();
            spotList.SpotList = lst;
            return nRes;
        }

        public HTTP_STATUS_CODE GET_SEQUENCE(string parent_id, string sequence_id, string depth, out SequenceStubModel sequence)
        {
            return GetObject("/v2/components/" + parent_id + "/sequences/" + sequence_id + Query("depth", depth), out sequence);
        }

        public HTTP_STATUS_CODE GET_SEQUENCE_LIST(string device_id, string sequence_type, string usergroup, string depth, out SequenceListStubModel sequenceList)
        {
            List<SequenceStubModel> lst;
            HTTP_STATUS_CODE nRes = GetList("/v2/components/" + device_id + "/sequences" + Query("type", sequence_type, "usergroup", usergroup, "depth", depth), out lst);
            sequenceList = new SequenceListStubModel();
            sequenceList.LayoutList = lst;
            return nRes;
        }

        public HTTP_STATUS_CODE GET_WALL_LAYOUT(string parent_id, string layout_id, string depth, out WallLayoutStubModel layout)
        {
            return GetObject("/v2/components/" + parent_id + "/layouts/" + layout_id + Query("depth", depth), out layout);
        }

        public HTTP_STATUS_CODE GET_WALL_LAYOUT_LIST(string device_id, string usergroup_id, string depth, out WallLayoutListStubModel layoutList)
        {
            List<WallLayoutStubModel> lst;
            HTTP_STATUS_CODE nRes = GetList("/v2/components/" + device_id + "/layouts" + Query("usergroup", usergroup_id, "depth", depth), out lst);
            layoutList = new WallLayoutListStubModel();
            layoutList.LayoutList = lst;
            return nRes;
        }

        #endregion

        #region Assign

        public HTTP_STATUS_CODE GET_USERGROUP_ASSIGN(Guid userGroupGuid, out List<AssignStubModel> list)
        {
            return GetList("/v2/usergroups/" + userGroupGuid + "/assign", out list);
        }

        public HTTP_STATUS_CODE GET_SITE_ASSIGN(Guid siteGuid, out List<AssignStubModel> list)
        {
            return GetList("/v2/sites/" + siteGuid + "/assign", out list);
        }

        #endregion

        #region Recording schedule

        public HTTP_STATUS_CODE GET_RECORDING_SCHEDULE_LIST(out RecordScheduleListStubModel scheduleList)
        {
            scheduleList = new RecordScheduleListStubModel();
            HTTP_STATUS_CODE nRes = ReadList("GET", "/v2/recording_schedules", null, scheduleList.RecordingSchedule, out var lst);
            scheduleList.RecordingSchedule = lst;
            return nRes;
        }

        /// <summary>
        /// Posts the schedules as a JSON array; the server answers the array with the UID it gave
        /// each new schedule.
        /// </summary>
        public HTTP_STATUS_CODE POST_RECORDING_SCHEDULE(RecordScheduleListStubModel schedule, out RecordScheduleListStubModel result)
        {
            result = new RecordScheduleListStubModel();
            HTTP_STATUS_CODE nRes = ReadList("POST", "/v2/recording_schedules", JsonConvert.SerializeObject(schedule.RecordingSchedule), result.RecordingSchedule, out var lst);
            result.RecordingSchedule = lst;
            return nRes;
        }

        /// <summary>Stores the model's first schedule as the schedule uid.</summary>
        public HTTP_STATUS_CODE PUT_RECORDING_SCHEDULE(Guid uid, RecordScheduleListStubModel schedule)
        {
            string strResponse;
            return Send("PUT", "/v2/recording_schedules/" + uid, JsonConvert.SerializeObject(schedule.RecordingSchedule[0]), out strResponse);
        }

        #endregion

        #region Event type

        public HTTP_STATUS_CODE GET_EVENT_TYPE(uint nValue, out EventTypeListStubModel eventType)
        {
            string strResponse;
            eventType = new EventTypeListStubModel();
            HTTP_STATUS_CODE nRes = Send("GET", "/v2/event_types/" + nValue, null, out strResponse);
            eventType.EventType = ReadAs("[]", eventType.EventType);
            if (nRes != HTTP_STATUS_CODE.OK)
                return nRes;

            // One record comes back; the list model carries it as its only entry.
            if (strResponse == null || strResponse.TrimStart().StartsWith("[") == false)
                strResponse = "[" + strResponse + "]";
            try
            {
                eventType.EventType = ReadAs(strResponse, eventType.EventType);
            }
            catch (JsonException)
            {
                return HTTP_STATUS_CODE.INVALID_RESPONSE;
            }
            return nRes;
        }

        public HTTP_STATUS_CODE GET_EVENT_TYPE_LIST(out EventTypeListStubModel eventTypeList)
        {
            eventTypeList = new EventTypeListStubModel();
            HTTP_STATUS_CODE nRes = ReadList("GET", "/v2/event_types", null, eventTypeList.EventType, out var lst);
            eventTypeList.EventType = lst;
            return nRes;
        }

        /// <summary>
        /// Posts the event types as a JSON array; the server answers the array with the value it
        /// gave each new type.
        /// </summary>
        public HTTP_STATUS_CODE POST_EVENT_TYPE(EventTypeListStubModel eventType, out EventTypeListStubModel result)
        {
            result = new EventTypeListStubModel();
            HTTP_STATUS_CODE nRes = ReadList("POST", "/v2/event_types", JsonConvert.SerializeObject(eventType.EventType), result.EventType, out var lst);
            result.EventType = lst;
            return nRes;
        }

        /// <summary>Stores the model's first event type under its value.</summary>
        public HTTP_STATUS_CODE PUT_EVENT_TYPE(EventTypeListStubModel eventType)
        {
            string strResponse;
            return Send("PUT", "/v2/event_types/" + eventType.EventType[0].value, JsonConvert.SerializeObject(eventType.EventType[0]), out strResponse);
        }

        /// <summary>Replaces the whole event type table with the model's list.</summary>
        public HTTP_STATUS_CODE PUT_EVENT_TYPE_ALL(EventTypeListStubModel eventTypeList)
        {
            string strResponse;
            return Send("PUT", "/v2/event_types", JsonConvert.SerializeObject(eventTypeList.EventType), out strResponse);
        }

        #endregion

        #region License & type config

        public HTTP_STATUS_CODE GET_LICENSE_LIST(out LicenseListStubModel licenseList)
        {
            licenseList = new LicenseListStubModel();
            HTTP_STATUS_CODE nRes = ReadList("GET", "/v2/licenses", null, licenseList.LicenseList, out var lst);
            licenseList.LicenseList = lst;
            return nRes;
        }

        public HTTP_STATUS_CODE PUT_TYPE_CONFIG(int nType, TypeConfigStubModel config)
        {
            string strResponse;
            return Send("PUT", "/v2/type_configs/" + nType, JsonConvert.SerializeObject(config), out strResponse);
        }

        #endregion

        #region Session

        /// <summary>
        /// Opens a session (POST /v2/sessions). strResult gets the server's login answer, which
        /// GET_LOGIN_RESULT reads; nToken and nSession get its "token" and "session_no".
        /// </summary>
        public HTTP_STATUS_CODE POST_SESSION(bool bForce, string strID, string strPassword, string strVersion, int nClientType, string strClientAddress, ref uint nToken, ref uint nSession, ref string strResult)
        {
            Dictionary<string, object> body = new Dictionary<string, object>();
            body["id"] = strID;
            body["password"] = strPassword;
            body["force"] = bForce;
            body["version"] = strVersion;
            body["client_type"] = nClientType;
            body["client_address"] = strClientAddress;

            string strResponse;
            HTTP_STATUS_CODE nRes = Send("POST", "/v2/sessions", JsonConvert.SerializeObject(body), out strResponse);
            if (nRes != HTTP_STATUS_CODE.OK)
                return nRes;

            strResult = strResponse;
            LoginResult result;
            nRes = ReadJson(strResponse, out result);
            if (nRes == HTTP_STATUS_CODE.OK && result != null)
            {
                nToken = result.token;
                nSession = result.session_no;
            }
            return nRes;
        }

        /// <summary>
        /// Reads the login answer POST_SESSION returned (no request is sent). Returns OK, or
        /// INVALID_RESPONSE when strResult is not a login answer (the outs are then empty).
        /// </summary>
        public HTTP_STATUS_CODE GET_LOGIN_RESULT(string strResult, out string strURI, out string strUserGroup, out string strVersion, out uint nCode, out string strSession, out uint nDdnsPort, out uint nHttpsPort, out uint nHttpsMPort)
        {
            LoginResult result;
            HTTP_STATUS_CODE nRes = ReadJson(strResult, out result);
            if (result == null)
            {
                nRes = HTTP_STATUS_CODE.INVALID_RESPONSE;
                result = new LoginResult();
            }

            strURI = result.uri ?? "";
            strUserGroup = result.usergroup ?? "";
            strVersion = result.version ?? "";
            nCode = result.code;
            strSession = result.session ?? "";
            nDdnsPort = result.ddns_port;
            nHttpsPort = result.https_port;
            nHttpsMPort = result.https_mport;
            return nRes;
        }

        /// <summary>
        /// Sends a DELETE to strURI, a full URL (or a route on ADDRESS:PORT). bWithSession sends the
        /// session header.
        /// </summary>
        public HTTP_STATUS_CODE DELETE(string strURI, bool bWithSession)
        {
            string strResponse;
            return Send("DELETE", strURI, null, bWithSession, out strResponse);
        }

        /// <summary>The login answer of POST /v2/sessions.</summary>
        private class LoginResult
        {
            public string uri;
            public string session;
            public string usergroup;
            public string version;
            public uint code;
            public uint token;
            public uint session_no;
            public uint ddns_port;
            public uint https_port;
            public uint https_mport;
        }

        #endregion

        #region HTTP

        private string BaseURL()
        {
            string strAddress = ADDRESS ?? "";
            if (strAddress.StartsWith("http://", StringComparison.OrdinalIgnoreCase) == false && strAddress.StartsWith("https://", StringComparison.OrdinalIgnoreCase) == false)
                strAddress = "http://" + strAddress;
            strAddress = strAddress.TrimEnd('/');
            if (string.IsNullOrEmpty(PORT))
                return strAddress;
            return strAddress + ":" + PORT;
        }

        private static string Query(params string[] nameValues)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
            {
                if (string.IsNullOrEmpty(nameValues[i + 1]))
                    continue;
                sb.Append(sb.Length == 0 ? "?" : "&");
                sb.Append(nameValues[i]).Append('=').Append(Uri.EscapeDataString(nameValues[i + 1]));
            }
            return sb.ToString();
        }

        private HTTP_STATUS_CODE Send(string strMethod, string strRoute, string strBody, out string strResponse)
        {
            return Send(strMethod, strRoute, strBody, true, out strResponse);
        }

        /// <summary>
        /// One HTTP exchange. strResponse gets the answer body (also for an error status), or null
        /// when no answer came.
        /// </summary>
        private HTTP_STATUS_CODE Send(string strMethod, string strRoute, string strBody, bool bWithSession, out string strResponse)
        {
            strResponse = null;
            string strURL = strRoute.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? strRoute : BaseURL() + strRoute;

            HttpWebResponse response = null;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(strURL);
                request.Method = strMethod;
                request.ContentType = "application/json;charset=UTF-8";
                request.Accept = "application/json";
                request.Timeout = REQUEST_TIMEOUT;
                request.KeepAlive = false;
                if (bWithSession && string.IsNullOrEmpty(SESSION) == false)
                    request.Headers["Session"] = SESSION;

                if (strBody != null)
                {
                    byte[] data = Encoding.UTF8.GetBytes(strBody);
                    request.ContentLength = data.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }
                else if (strMethod == "PUT" || strMethod == "POST")
                {
                    request.ContentLength = 0;
                }

                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex)
                {
                    // An error status arrives as an exception that still carries the answer.
                    response = ex.Response as HttpWebResponse;
                    if (response == null)
                        return HTTP_STATUS_CODE.NETWORK_ERROR;
                }

                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    strResponse = reader.ReadToEnd();
                }
                return (HTTP_STATUS_CODE)(int)response.StatusCode;
            }
            catch (Exception)
            {
                return HTTP_STATUS_CODE.NETWORK_ERROR;
            }
            finally
            {
                if (response != null)
                    response.Close();
            }
        }

        private HTTP_STATUS_CODE GetObject<T>(string strRoute, out T result) where T : class
        {
            string strResponse;
            result = null;
            HTTP_STATUS_CODE nRes = Send("GET", strRoute, null, out strResponse);
            if (nRes != HTTP_STATUS_CODE.OK)
                return nRes;
            return ReadJson(strResponse, out result);
        }

        private HTTP_STATUS_CODE GetList<T>(string strRoute, out List<T> result)
        {
            return ReadList<List<T>>("GET", strRoute, null, null, out result);
        }

        /// <summary>
        /// Sends a request answered by a JSON array and reads the array into a list of the type of
        /// typeSample (the list field of a list model; only its type is used). On a result other
        /// than OK the list is empty.
        /// </summary>
        private HTTP_STATUS_CODE ReadList<TList>(string strMethod, string strRoute, string strBody, TList typeSample, out TList result)
        {
            string strResponse;
            result = ReadAs("[]", typeSample);
            HTTP_STATUS_CODE nRes = Send(strMethod, strRoute, strBody, out strResponse);
            if (nRes != HTTP_STATUS_CODE.OK)
                return nRes;

            TList list;
            nRes = ReadJson(strResponse, out list);
            if (nRes == HTTP_STATUS_CODE.OK && list != null)
                result = list;
            return nRes;
        }

        private static HTTP_STATUS_CODE ReadJson<T>(string strJson, out T result)
        {
            result = default(T);
            if (string.IsNullOrEmpty(strJson))
                return HTTP_STATUS_CODE.INVALID_RESPONSE;
            try
            {
                result = JsonConvert.DeserializeObject<T>(strJson);
                return HTTP_STATUS_CODE.OK;
            }
            catch (JsonException)
            {
                return HTTP_STATUS_CODE.INVALID_RESPONSE;
            }
        }

        /// <summary>Reads strJson as the type of typeSample (whose value is not used).</summary>
        private static T ReadAs<T>(string strJson, T typeSample)
        {
            return JsonConvert.DeserializeObject<T>(strJson);
        }

        #endregion
    }
}
