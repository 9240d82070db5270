// STAND-IN: part of the stand-in management server (see Program.cs): its HTTP routes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ManagementServer
{
    /// <summary>
    /// Answers the stand-in's HTTP requests. Route rules (paths are case-insensitive, the query
    /// string is ignored unless said otherwise):
    /// - The routes of IsOpenRoute (login, heartbeat, approval, password change, decoder
    ///   pre-registration) are open; every other request needs the header "Session: &lt;session&gt;"
    ///   of a live session, or it is answered 401.
    /// - Special routes (see Special) are answered first.
    /// - Otherwise the generic store: PUT/POST PATH stores the raw body at PATH and answers 200
    ///   with the body ("OK" for an empty body); GET PATH answers the record at PATH, else a JSON
    ///   array of the records one level under PATH (filtered by ?type= against each record's
    ///   "type"), else [] for a collection route (IsCollection), else 404; DELETE PATH removes PATH and
    ///   everything under it and answers 200 "OK".
    /// </summary>
    public class RequestHandler
    {
        // The seeded administrator account.
        public static readonly Guid ADMIN_USER_UID = new Guid("a0000000-0000-0000-0000-000000000001");
        public static readonly Guid ADMIN_USERGROUP_UID = new Guid("a0000000-0000-0000-0000-000000000002");
        public static readonly Guid ROOT_SITE_UID = new Guid("a0000000-0000-0000-0000-000000000003");
        public static readonly Guid MGMT_UID = new Guid("a0000000-0000-0000-0000-000000000004");

        // Collection names (last path segment) that answer [] when nothing is stored under them;
        // besides these every /V1/Domain/{type} and /V1/Federation/{kind} but the single records below.
        private static readonly HashSet<string> s_setCollections = new HashSet<string>
        {
            "components", "channels", "spots", "sequences", "layouts", "event_types",
            "recording_schedules", "licenses", "devices", "mask", "channel_mappings", "presets",
            "ordering", "eventaction"
        };

        // /V1/Domain/{name} routes that hold one record, not a collection (404 when missing).
        private static readonly HashSet<string> s_setSingleRecords = new HashSet<string>
        {
            "managementserver", "clientconfig", "gisserverinfo", "ddns", "cameratype", "confirmtype", "database"
        };

        // Collections whose array bodies are split into one record per element, keyed by this field.
        private static readonly Dictionary<string, string> s_dicArrayCollections = new Dictionary<string, string>
        {
            { "/v2/event_types", "value" },
            { "/v2/recording_schedules", "UID" },
        };

        private readonly string m_strAdminID;
        private string m_strAdminPassword;
        private readonly RecordStore m_Store = new RecordStore();
        private readonly object m_SessionLock = new object();
        private readonly Dictionary<string, DateTime> m_dicSessions = new Dictionary<string, DateTime>();
        private readonly string m_strFileFolder;
        private uint m_nSessionNo = 0;

        public RequestHandler(string strAdminID, string strAdminPassword)
        {
            m_strAdminID = strAdminID;
            m_strAdminPassword = strAdminPassword;
            m_strFileFolder = Path.Combine(Path.GetTempPath(), "ManagementServer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_strFileFolder);
            SeedAdmin();
        }

        /// <summary>
        /// The administrator's user record (under its user group) and user group record, as the
        /// client's own objects' JSON at /V1/Domain/User/{uid} and /V1/Domain/UserGroup/{uid}, and the
        /// server's own record with its top site, the one site whose parent is the server.
        /// </summary>
        private void SeedAdmin()
        {
            m_Store.Seed("/v1/domain/usergroup/" + ADMIN_USERGROUP_UID, JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "Uuid", ADMIN_USERGROUP_UID },
                { "ParentUuid", Guid.Empty },
                { "Name", "Administrator" },
            }));
            m_Store.Seed("/v1/domain/user/" + ADMIN_USER_UID, JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "Uuid", ADMIN_USER_UID },
                { "ParentUuid", ADMIN_USERGROUP_UID },
                { "Name", m_strAdminID },
            }));
            m_Store.Seed("/v1/domain/managementserver", JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "Uuid", MGMT_UID },
                { "ParentUuid", Guid.Empty },
                { "Name", "ManagementServer" },
            }));
            m_Store.Seed("/v1/domain/site/" + ROOT_SITE_UID, JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "Uuid", ROOT_SITE_UID },
                { "ParentUuid", MGMT_UID },
                { "Name", "Root" },
            }));
        }

        /// <summary>Ends every session; their next heartbeat answers 516.</summary>
        public void EndSessions()
        {
            lock (m_SessionLock)
                m_dicSessions.Clear();
        }

        public void Handle(HttpListenerContext context)
        {
            int nStatus = 200;
            byte[] answer = null;
            try
            {
                HttpListenerRequest request = context.Request;
                string strMethod = request.HttpMethod.ToUpperInvariant();
                string strPath = Uri.UnescapeDataString(request.Url.AbsolutePath);
                string strKey = RecordStore.Key(strPath);
                byte[] body;
                using (MemoryStream ms = new MemoryStream())
                {
                    request.InputStream.CopyTo(ms);
                    body = ms.ToArray();
                }
                string strBody = Encoding.UTF8.GetString(body);

                string strAnswer;
                if (IsOpenRoute(strMethod, strKey) == false && IsLiveSession(request.Headers["Session"]) == false)
                {
                    nStatus = 401;
                    strAnswer = "{\"code\":\"ERR-401\",\"message\":\"no session\"}";
                }
                else if (Special(context, strMethod, strKey, body, strBody, out nStatus, out strAnswer, out answer) == false)
                {
                    Generic(strMethod, strKey, request.QueryString["type"], strBody, out nStatus, out strAnswer);
                }

                if (answer == null)
                    answer = Encoding.UTF8.GetBytes(strAnswer ?? "");
                Console.WriteLine("{0} {1} -> {2}", strMethod, request.Url.PathAndQuery, nStatus);
            }
            catch (Exception ex)
            {
                nStatus = 500;
                answer = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { code = "ERR-500", message = ex.Message }));
                Console.Error.WriteLine(ex);
            }

            try
            {
                context.Response.StatusCode = nStatus;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = answer.Length;
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.OutputStream.Close();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("answer failed: " + ex.Message);
            }
        }

        #region generic store

        private void Generic(string strMethod, string strKey, string strType, string strBody, out int nStatus, out string strAnswer)
        {
            nStatus = 200;
            switch (strMethod)
            {
                case "PUT":
                case "POST":
                    string strIdField;
                    if (s_dicArrayCollections.TryGetValue(strKey, out strIdField) && strBody.TrimStart().StartsWith("["))
                    {
                        strAnswer = StoreArray(strMethod, strKey, strIdField, strBody);
                        return;
                    }
                    m_Store.Put(strKey, strBody, strMethod);
                    strAnswer = strBody.Length > 0 ? strBody : "OK";
                    return;

                case "GET":
                    strAnswer = m_Store.Get(strKey);
                    if (strAnswer != null)
                        return;
                    List<string> lstChildren = m_Store.Children(strKey);
                    if (lstChildren.Count > 0 || IsCollection(strKey))
                    {
                        JArray array = new JArray();
                        foreach (string strRecord in lstChildren)
                        {
                            JToken token = RecordStore.ToToken(strRecord);
                            if (string.IsNullOrEmpty(strType) || MatchesType(token, strType))
                                array.Add(token);
                        }
                        strAnswer = array.ToString(Formatting.None);
                        return;
                    }
                    nStatus = 404;
                    strAnswer = "{\"code\":\"ERR-404\",\"message\":\"not found\"}";
                    return;

                case "DELETE":
                    m_Store.Delete(strKey, strMethod);
                    strAnswer = "OK";
                    return;

                default:
                    nStatus = 405;
                    strAnswer = "{\"code\":\"ERR-405\",\"message\":\"method not allowed\"}";
                    return;
            }
        }

        private static bool IsCollection(string strKey)
        {
            string[] segs = strKey.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segs.Length == 0)
                return false;
            string strLast = segs[segs.Length - 1];
            Guid g;
            long n;
            if (Guid.TryParse(strLast, out g) || long.TryParse(strLast, out n))
                return false;
            if (segs.Length == 3 && segs[0] == "v1" && segs[1] == "domain")
                return s_setSingleRecords.Contains(strLast) == false;
            if (segs.Length == 3 && segs[0] == "v1" && segs[1] == "federation")
                return true;
            if (segs[0] == "v2" && strLast == "assign")
                return true;
            return s_setCollections.Contains(strLast);
        }

        /// <summary>A record passes a ?type= filter unless it has a "type" that differs.</summary>
        private static bool MatchesType(JToken token, string strType)
        {
            JObject obj = token as JObject;
            if (obj == null)
                return true;
            JToken type = obj.GetValue("type", StringComparison.OrdinalIgnoreCase);
            if (type == null || type.Type == JTokenType.Null)
                return true;
            return string.Equals(type.ToString(), strType, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// An array body on an array collection: each element is stored at PATH/{id}. A POST gives
        /// elements without an id a new one (a GUID, or for a numeric id the next free number); a
        /// PUT replaces the whole collection. Answers the array with the ids.
        /// </summary>
        private string StoreArray(string strMethod, string strKey, string strIdField, string strBody)
        {
            JArray array = JArray.Parse(strBody);
            lock (m_Store)
            {
                if (strMethod == "PUT")
                    m_Store.Delete(strKey, strMethod);

                long nNext = 1;
                foreach (string strRecord in m_Store.Children(strKey))
                {
                    JObject existing = RecordStore.ToToken(strRecord) as JObject;
                    JToken id = existing == null ? null : existing.GetValue(strIdField, StringComparison.OrdinalIgnoreCase);
                    long nID;
                    if (id != null && long.TryParse(id.ToString(), out nID) && nID >= nNext)
                        nNext = nID + 1;
                }

                foreach (JToken element in array)
                {
                    JObject obj = element as JObject;
                    if (obj == null)
                        continue;
                    JProperty idProp = obj.Properties().FirstOrDefault(p => string.Equals(p.Name, strIdField, StringComparison.OrdinalIgnoreCase));
                    string strID = idProp == null ? null : idProp.Value.ToString();
                    bool bNumeric = strIdField == "value";
                    if (strMethod == "POST" && (string.IsNullOrEmpty(strID) || strID == "0" || strID == Guid.Empty.ToString()))
                    {
                        JToken newID = bNumeric ? new JValue(nNext++) : new JValue(Guid.NewGuid().ToString());
                        if (idProp == null)
                            obj[strIdField] = newID;
                        else
                            idProp.Value = newID;
                        strID = newID.ToString();
                    }
                    if (string.IsNullOrEmpty(strID))
                        continue;
                    m_Store.Put(strKey + "/" + strID, obj.ToString(Formatting.None), strMethod);
                }
            }
            return array.ToString(Formatting.None);
        }

        #endregion

        #region special routes

        private bool Special(HttpListenerContext context, string strMethod, string strKey, byte[] body, string strBody, out int nStatus, out string strAnswer, out byte[] answer)
        {
            nStatus = 200;
            strAnswer = null;
            answer = null;
            string[] segs = strKey.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            // Login of the stub's POST_SESSION.
            if (strMethod == "POST" && strKey == "/v2/sessions")
            {
                JObject login = ParseObject(strBody);
                return Login(Field(login, "id"), Field(login, "password"), out nStatus, out strAnswer);
            }

            // Heartbeat: 200 while the session (header or body "session") lives, 516 once it ended.
            if (strMethod == "PUT" && strKey == "/v2/sessions/heartbeat")
            {
                string strSession = context.Request.Headers["Session"];
                if (string.IsNullOrEmpty(strSession))
                    strSession = Field(ParseObject(strBody), "session");
                if (IsLiveSession(strSession))
                {
                    strAnswer = JsonConvert.SerializeObject(new { session = strSession, result = 0 });
                }
                else
                {
                    nStatus = 516;
                    strAnswer = "{\"code\":\"ERR-516\",\"message\":\"session ended\"}";
                }
                return true;
            }

            // Login approval: nothing to approve here.
            if (strMethod == "POST" && strKey == "/v1/session/approval")
            {
                strAnswer = "OK";
                return true;
            }

            // Password change of the administrator account.
            if (strMethod == "PUT" && strKey == "/v1/password")
            {
                JObject change = ParseObject(strBody);
                string strNew = Field(change, "new_password");
                if (Field(change, "id") != m_strAdminID || Field(change, "old_password") != m_strAdminPassword)
                {
                    nStatus = 401;
                    strAnswer = "{\"code\":\"ERR-401\",\"message\":\"wrong id or password\"}";
                }
                else if (string.IsNullOrEmpty(strNew) || strNew != Field(change, "confirm_password"))
                {
                    nStatus = 400;
                    strAnswer = "{\"code\":\"ERR-400\",\"message\":\"new password not confirmed\"}";
                }
                else
                {
                    m_strAdminPassword = strNew;
                    strAnswer = "OK";
                }
                return true;
            }

            // DB reset: every record goes, the seeded administrator records come back.
            if (strMethod == "DELETE" && strKey == "/v1/domain/database")
            {
                lock (m_Store)
                {
                    m_Store.Clear(strKey, strMethod);
                    SeedAdmin();
                }
                strAnswer = "OK";
                return true;
            }

            // Configuration export / import: the whole store as one JSON object.
            if (strMethod == "GET" && strKey == "/v1/config/export")
            {
                strAnswer = m_Store.Dump();
                return true;
            }
            if (strMethod == "PUT" && strKey == "/v1/config/import")
            {
                if (m_Store.Load(strBody, strKey, strMethod) == false)
                {
                    nStatus = 400;
                    strAnswer = "{\"code\":\"ERR-400\",\"message\":\"not an exported configuration\"}";
                    return true;
                }
                strAnswer = "OK";
                return true;
            }
            if (strMethod == "PUT" && strKey == "/v1/config/import/restart")
            {
                strAnswer = "OK";
                return true;
            }

            // Log query: the query answered with its m_lstLog filled from the logs stored under
            // /V1/Log/cms and /V1/Log/user, those in [m_tStart, m_tEnd] (local_time) and, when
            // m_lstLogType is not empty, of those types.
            if (strMethod == "POST" && strKey == "/v1/log/query")
            {
                JObject query = ParseObject(strBody);
                if (query == null)
                {
                    nStatus = 400;
                    strAnswer = "{\"code\":\"ERR-400\",\"message\":\"not a log query\"}";
                    return true;
                }
                strAnswer = LogQuery(query).ToString(Formatting.None);
                return true;
            }

            // Files: the records under /V1/File live in the temp folder.
            if (segs.Length >= 3 && segs[0] == "v1" && segs[1] == "file")
            {
                string strFile = Path.Combine(m_strFileFolder, FileName(strKey));
                switch (strMethod)
                {
                    case "PUT":
                    case "POST":
                        File.WriteAllBytes(strFile, body);
                        Broker.RecordChanged(strKey, strMethod);
                        strAnswer = "OK";
                        return true;
                    case "GET":
                        if (File.Exists(strFile))
                        {
                            answer = File.ReadAllBytes(strFile);
                            return true;
                        }
                        nStatus = 404;
                        strAnswer = "{\"code\":\"ERR-404\",\"message\":\"no such file\"}";
                        return true;
                    case "DELETE":
                        if (File.Exists(strFile))
                        {
                            File.Delete(strFile);
                            Broker.RecordChanged(strKey, strMethod);
                        }
                        strAnswer = "OK";
                        return true;
                }
            }

            // Logout: the caller's session ends.
            if (strMethod == "DELETE" && (strKey == "/v1/session" || strKey == "/v2/sessions" || (segs.Length == 3 && segs[0] == "v2" && segs[1] == "sessions")))
            {
                string strSession = segs.Length == 3 && segs[0] == "v2" ? segs[2] : context.Request.Headers["Session"];
                lock (m_SessionLock)
                {
                    if (strSession != null)
                        m_dicSessions.Remove(strSession);
                }
                strAnswer = "OK";
                return true;
            }

            // Components by id list: GET /v2/devices?uid=a,b
            if (strMethod == "GET" && strKey == "/v2/devices")
            {
                JArray array = new JArray();
                string strUIDs = context.Request.QueryString["uid"] ?? "";
                foreach (string strUID in strUIDs.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string strRecord = m_Store.Get("/v2/components/" + strUID.Trim());
                    if (strRecord != null)
                        array.Add(RecordStore.ToToken(strRecord));
                }
                strAnswer = array.ToString(Formatting.None);
                return true;
            }

            // Registration look-up: the component whose oid (top level or in properties) matches.
            if (strMethod == "POST" && strKey == "/v2/component_status")
            {
                string strOID = Field(ParseObject(strBody), "oid");
                foreach (string strRecord in m_Store.Children("/v2/components"))
                {
                    JObject component = RecordStore.ToToken(strRecord) as JObject;
                    if (component == null || string.IsNullOrEmpty(strOID))
                        continue;
                    JObject properties = component.GetValue("properties", StringComparison.OrdinalIgnoreCase) as JObject;
                    if (Field(component, "oid") == strOID || (properties != null && Field(properties, "oid") == strOID))
                    {
                        strAnswer = JsonConvert.SerializeObject(new { UID = Field(component, "guid"), RESULT = 0 });
                        return true;
                    }
                }
                nStatus = 404;
                strAnswer = "{\"code\":\"ERR-404\",\"message\":\"not registered\"}";
                return true;
            }

            // SSL option: a bare integer, set by PUT /V1/Domain/certificate?enable=N.
            if (strKey == "/v1/domain/certificate/status" && strMethod == "GET")
            {
                strAnswer = m_Store.Get(strKey) ?? "0";
                return true;
            }
            if (strKey == "/v1/domain/certificate" && (strMethod == "PUT" || strMethod == "POST"))
            {
                uint nOption;
                if (uint.TryParse(context.Request.QueryString["enable"], out nOption) == false)
                {
                    nStatus = 400;
                    strAnswer = "{\"code\":\"ERR-400\",\"message\":\"enable\"}";
                    return true;
                }
                m_Store.Put("/v1/domain/certificate/status", nOption.ToString(), strMethod);
                strAnswer = "OK";
                return true;
            }

            // Licence update (a "license" type configuration): kept as a licence record of
            // /v2/licenses, so GET /v2/licenses reads it back. It grants nothing at login.
            if (strMethod == "PUT" && segs.Length == 3 && segs[0] == "v2" && segs[1] == "type_configs")
            {
                JObject config = ParseObject(strBody);
                m_Store.Put(strKey, strBody, strMethod);
                if (Field(config, "type") == "license" && string.IsNullOrEmpty(Field(config, "key")) == false)
                {
                    m_Store.Put("/v2/licenses/" + Field(config, "key"), JsonConvert.SerializeObject(new Dictionary<string, object>
                    {
                        { "name", Field(config, "key") },
                        { "data", Field(config, "value") },
                    }), strMethod);
                }
                strAnswer = strBody.Length > 0 ? strBody : "OK";
                return true;
            }

            // Media gateway change: stored, answered "OK".
            if (strMethod == "POST" && segs.Length == 4 && segs[0] == "v2" && segs[1] == "components" && segs[3] == "assign_device")
            {
                m_Store.Put(strKey, strBody, strMethod);
                strAnswer = "OK";
                return true;
            }

            return false;
        }

        private JObject LogQuery(JObject query)
        {
            DateTime start = ToUtc(query.GetValue("m_tStart"), DateTime.MinValue);
            DateTime end = ToUtc(query.GetValue("m_tEnd"), DateTime.MaxValue);
            JArray types = query.GetValue("m_lstLogType") as JArray;
            HashSet<string> setTypes = new HashSet<string>(types == null ? new string[0] : types.Select(t => t.ToString()));

            JArray found = new JArray();
            foreach (string strKind in new[] { "/v1/log/cms", "/v1/log/user" })
            {
                foreach (string strRecord in m_Store.Children(strKind))
                {
                    JObject log = RecordStore.ToToken(strRecord) as JObject;
                    if (log == null)
                        continue;
                    long nTime;
                    long.TryParse(Field(log, "local_time"), out nTime);
                    DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(nTime);
                    if (time < start || time > end || (setTypes.Count > 0 && setTypes.Contains(Field(log, "log_type")) == false))
                        continue;
                    found.Add(new JObject
                    {
                        { "Uuid", Field(log, "uid") },
                        { "m_nType", log.GetValue("log_type") },
                        { "m_nSourceType", log.GetValue("source_type") },
                        { "m_nStatus", log.GetValue("log_status") },
                        { "m_nResCode", log.GetValue("res_code") },
                        { "m_DeviceUuid", Field(log, "device_uid") },
                        { "m_strName", Field(log, "class_name") },
                        { "m_strUser", Field(log, "user_id") },
                        { "m_strKeyword", Field(log, "keyword") },
                        { "m_strDescription", Field(log, "description") },
                        { "m_tTime", time },
                        { "m_tLocalTime", time.ToLocalTime() },
                    });
                }
            }
            query["m_lstLog"] = found;
            return query;
        }

        private static DateTime ToUtc(JToken token, DateTime defaultValue)
        {
            if (token == null || token.Type != JTokenType.Date)
                return defaultValue;
            return token.Value<DateTime>().ToUniversalTime();
        }

        #endregion

        #region sessions

        /// <summary>
        /// Routes that need no session: login, heartbeat (answers 516 itself), approval, password
        /// change (the client drops its session first) and the decoder pre-registration PUTs of
        /// /v2/components/{uid} and /v2/components/{uid}/channels/{id}.
        /// </summary>
        private bool IsOpenRoute(string strMethod, string strKey)
        {
            if (strMethod == "POST" && (strKey == "/v2/sessions" || strKey == "/v1/session/approval" || strKey == "/v2/component_status"))
                return true;
            if (strMethod == "PUT" && (strKey == "/v2/sessions/heartbeat" || strKey == "/v1/password"))
                return true;
            string[] segs = strKey.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            Guid g;
            return strMethod == "PUT" && segs.Length >= 3 && segs[0] == "v2" && segs[1] == "components" && Guid.TryParse(segs[2], out g)
                && (segs.Length == 3 || (segs.Length == 5 && segs[3] == "channels"));
        }

        private bool IsLiveSession(string strSession)
        {
            if (string.IsNullOrEmpty(strSession))
                return false;
            lock (m_SessionLock)
            {
                if (m_dicSessions.ContainsKey(strSession) == false)
                    return false;
                m_dicSessions[strSession] = DateTime.Now;
                return true;
            }
        }

        /// <summary>
        /// Checks the administrator account, or a registered device (id: the uid of a component
        /// stored at /v2/components/{uid}, password: its "oid"), and opens a session: 200 with the
        /// login answer, or 401 for a wrong id or password. A device's answer carries the user group
        /// of its record (the client object's m_UserGroupUuid in "data"). The answer carries no
        /// licence capability.
        /// </summary>
        private bool Login(string strID, string strPassword, out int nStatus, out string strAnswer)
        {
            string strUserUID = ADMIN_USER_UID.ToString();
            string strUserGroupUID = ADMIN_USERGROUP_UID.ToString();
            if (strID != m_strAdminID || strPassword != m_strAdminPassword)
            {
                if (DeviceLogin(strID, strPassword, ref strUserGroupUID) == false)
                {
                    nStatus = 401;
                    strAnswer = "{\"code\":\"ERR-401\",\"message\":\"wrong id or password\"}";
                    return true;
                }
                strUserUID = strID;
            }

            string strSession = Guid.NewGuid().ToString("N");
            uint nSessionNo;
            lock (m_SessionLock)
            {
                m_dicSessions[strSession] = DateTime.Now;
                nSessionNo = ++m_nSessionNo;
            }

            nStatus = 200;
            strAnswer = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "uri", "/v2/sessions/" + strSession },
                { "session", strSession },
                { "user", strUserUID },
                { "usergroup", strUserGroupUID },
                { "site", ROOT_SITE_UID.ToString() },
                { "version", "1.0" },
                { "code", 0 },
                { "token", nSessionNo },
                { "session_no", nSessionNo },
                { "ddns_port", 0 },
                { "https_port", 0 },
                { "https_mport", 0 },
                { "lock_time", 0 },
                { "password_change_period", 0 },
                { "license_status", 0 },
                { "license_feature_id", 0 },
                { "license_cap", 0 },
            });
            return true;
        }

        /// <summary>
        /// True when strID is the uid of a stored component whose oid (top level or in
        /// "properties") is strPassword; strUserGroupUID then gets the user group of its record
        /// when it has one.
        /// </summary>
        private bool DeviceLogin(string strID, string strPassword, ref string strUserGroupUID)
        {
            Guid uid;
            if (Guid.TryParse(strID, out uid) == false || string.IsNullOrEmpty(strPassword))
                return false;
            JObject component = ParseObject(m_Store.Get("/v2/components/" + uid) ?? "");
            if (component == null)
                return false;
            JObject properties = component.GetValue("properties", StringComparison.OrdinalIgnoreCase) as JObject;
            if (Field(component, "oid") != strPassword && (properties == null || Field(properties, "oid") != strPassword))
                return false;
            JObject data = ParseObject(Field(component, "data") ?? "");
            Guid group;
            if (Guid.TryParse(Field(data, "m_UserGroupUuid"), out group) && group != Guid.Empty)
                strUserGroupUID = group.ToString();
            return true;
        }

        #endregion

        #region helpers

        /// <summary>A file name for a store key (its UTF-8 bytes in hex).</summary>
        private static string FileName(string strKey)
        {
            return BitConverter.ToString(Encoding.UTF8.GetBytes(strKey)).Replace("-", "");
        }

        private static JObject ParseObject(string strBody)
        {
            try
            {
                return JToken.Parse(strBody) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static string Field(JObject obj, string strName)
        {
            if (obj == null)
                return null;
            JToken token = obj.GetValue(strName, StringComparison.OrdinalIgnoreCase);
            if (token == null || token.Type == JTokenType.Null)
                return null;
            return token.ToString();
        }

        #endregion
    }
}
