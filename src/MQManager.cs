/*
 * Keeps a locked list of sessions, each owning at most one MQConnection, and drives them from two
 * sides. Callers link a session with InitMOMStub, identify it with SetSessionID and PostLogin, may
 * move it to another key with ChangeSMKey, and end it with StubDisconnect or ClearAllSession.
 * Every connection comes from CreateConnection, so its lines reach OnLine, which finds the owning
 * session by connection identity and passes the parsed kind and body to Dispatch. Its drops reach
 * OnDisconnected, which starts ReconnectLoop on a background thread. The m_bStopped and
 * m_bReconnecting flags, changed under m_lockObj, decide whether a drop is reported and retried,
 * while Connect, Send and Close run outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CommonLib;
using CommonLib.Control;
using LogLib;
using MQClient;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DllDataMan
{
    /// <summary>
    /// Keeps one broker link per management server (keyed like the web sessions) and turns each
    /// broker message into the matching DataMan Notify... call. The wire format is MQClient.MQWire:
    /// one JSON object a line, {"kind":"...","body":...}. A link that drops while its session is
    /// wanted is reported through NotifyMOMDisconnect and retried every few seconds; once it is
    /// back the hello is sent again and NotifyMOMReconnect is called.
    /// </summary>
    public class MQManager
    {
        /// <summary>
        /// Timeout handed to every Connect call, both in InitMOMStub and in each reconnect attempt.
        /// </summary>
        private const int CONNECT_TIMEOUT = 5000;
        /// <summary>
        /// Pause before each reconnect attempt, in milliseconds because it goes to Thread.Sleep:
        /// 3000 gives one try about every three seconds plus the time the connect itself takes.
        /// </summary>
        private const int RECONNECT_INTERVAL = 3000;

        /// <summary>
        /// Per-key state changed under m_lockObj. Host, port, session id and user ids are kept so
        /// ReconnectLoop can reach the same broker and SendHello can repeat the hello.
        /// </summary>
        private class MQSession
        {
            public Guid m_nSMKey;
            /// <summary>
            /// Current link, or null while unlinked, stopped or reconnecting; OnLine and
            /// OnDisconnected map a connection back to its session by comparing this reference.
            /// </summary>
            public MQConnection m_Conn;
            public string m_strHost = "";
            public int m_nPort;
            public string m_strClientIP = "";
            public string m_strSessionID = "";
            public Guid m_UserUID;
            public Guid m_UserGroupUID;
            // Set by StubDisconnect/ClearAllSession: the link is not wanted, so a drop is neither
            // reported nor retried.
            public bool m_bStopped = true;
            /// <summary>
            /// True while a ReconnectLoop thread owns this session; OnDisconnected returns early
            /// while it is set, so only one loop runs and the drop is reported once.
            /// </summary>
            public bool m_bReconnecting;
        }

        private DataMan m_DataMan;
        /// <summary>
        /// Scanned linearly by FindSession and FindSessionByConn; membership in this list is also
        /// how ReconnectLoop detects a session that was removed.
        /// </summary>
        private List<MQSession> m_lstSession;
        /// <summary>
        /// Guards the list and the session fields.
        /// </summary>
        private object m_lockObj;
        private JsonSerializer m_Serializer;

        public MQManager(DataMan dataMan)
        {
            m_DataMan = dataMan;
            m_lstSession = new List<MQSession>();
            m_lockObj = new object();
            JsonSerializerSettings settings = new JsonSerializerSettings();
            // Lets message types whose default constructor is not public be deserialized; extra
            // JSON members are ignored rather than failing the message.
            settings.ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor;
            settings.MissingMemberHandling = MissingMemberHandling.Ignore;
            m_Serializer = JsonSerializer.Create(settings);
        }

        /// <summary>
        /// Caller must hold m_lockObj. Returns the first session with the key, or null;
        /// AddMQSession and ChangeSMKey keep keys unique.
        /// </summary>
        private MQSession FindSession(Guid nSMKey)
        {
            for (int i = 0; i < m_lstSession.Count; i++)
            {
                if (m_lstSession[i].m_nSMKey == nSMKey)
                    return m_lstSession[i];
            }
            return null;
        }

        /// <summary>
        /// Registers a session for a server key, once per key; a key already present is kept as
        /// it is.
        /// </summary>
        public void AddMQSession(Guid nSMKey)
        {
            lock (m_lockObj)
            {
                if (FindSession(nSMKey) == null)
                {
                    MQSession session = new MQSession();
                    session.m_nSMKey = nSMKey;
                    m_lstSession.Add(session);
                }
            }
        }

        /// <summary>
        /// Connects the session's link to the broker at strHost:nPort (adding the session if
        /// needed). On success strClientIP and nClientPort get the local end of the link.
        /// </summary>
        public bool InitMOMStub(Guid nSMKey, string strHost, int nPort, ref string strClientIP, ref uint nClientPort)
        {
            // Guarantees that the FindSession call below finds a session.
            AddMQSession(nSMKey);
            MQSession session;
            MQConnection oldConn;
            lock (m_lockObj)
            {
                session = FindSession(nSMKey);
                // The old link is detached and the session marked stopped before the close, so the
                // old link's Disconnected event finds no session and is neither reported nor
                // retried.
                oldConn = session.m_Conn;
                session.m_Conn = null;
                session.m_bStopped = true;
            }
            if (oldConn != null)
                oldConn.Close();

            // A new connection every time, with both handlers attached before Connect.
            MQConnection conn = CreateConnection();
            if (!conn.Connect(strHost, nPort, CONNECT_TIMEOUT))
            {
                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, string.Format("[MQManager] broker {0}:{1} not reachable", strHost, nPort));
                // The session stays registered with no link and m_bStopped true, so no reconnect
                // follows; the ref outputs are left unchanged.
                return false;
            }

            lock (m_lockObj)
            {
                session.m_strHost = strHost;
                session.m_nPort = nPort;
                session.m_strClientIP = conn.m_strLocalIp;
                session.m_Conn = conn;
                // From here on, a drop is reported and retried.
                session.m_bStopped = false;
            }
            strClientIP = conn.m_strLocalIp;
            nClientPort = (uint)conn.m_nLocalPort;
            return true;
        }

        /// <summary>
        /// Gives the broker this link's web session id and user: the hello message. It is sent
        /// again after every reconnect.
        /// </summary>
        public void SetSessionID(Guid nSMKey, string strClientIP, string strSessionID, Guid userUID, Guid userGroupUID)
        {
            MQSession session;
            lock (m_lockObj)
            {
                session = FindSession(nSMKey);
                if (session == null)
                    return;
                session.m_strClientIP = strClientIP;
                session.m_strSessionID = strSessionID;
                session.m_UserUID = userUID;
                session.m_UserGroupUID = userGroupUID;
            }
            // Sent outside the lock. With no link yet, SendHello does nothing, but the stored
            // values still go into the hello that ReconnectLoop sends.
            SendHello(session, session.m_Conn);
        }

        /// <summary>
        /// Moves a session to another key (login starts under DEFAULT_SM_ZERO). A session already
        /// under the new key is dropped first.
        /// </summary>
        public void ChangeSMKey(Guid nOldSMKey, Guid nNewSMKey)
        {
            // Same key: nothing to move.
            if (nOldSMKey == nNewSMKey)
                return;
            MQConnection dropConn = null;
            lock (m_lockObj)
            {
                MQSession session = FindSession(nOldSMKey);
                if (session == null)
                    return;
                MQSession existing = FindSession(nNewSMKey);
                if (existing != null)
                {
                    // The displaced session is marked stopped and removed before its link is
                    // closed, so that drop is not reported and any reconnect loop for it quits at
                    // its next check.
                    existing.m_bStopped = true;
                    dropConn = existing.m_Conn;
                    m_lstSession.Remove(existing);
                }
                // Only the key changes; the link, the flags and any running reconnect loop stay
                // with the same session object.
                session.m_nSMKey = nNewSMKey;
            }
            if (dropConn != null)
                dropConn.Close();
        }

        /// <summary>
        /// Tells the broker who logged in on this link.
        /// </summary>
        public void PostLogin(Guid nSMKey, Guid userUID, Guid userGroupUID, string strGroupLevel)
        {
            MQConnection conn;
            lock (m_lockObj)
            {
                MQSession session = FindSession(nSMKey);
                if (session == null)
                    return;
                session.m_UserUID = userUID;
                session.m_UserGroupUID = userGroupUID;
                conn = session.m_Conn;
            }
            // With no link the user ids are still stored and go out in the next hello, but the
            // group level is not kept.
            if (conn == null)
                return;
            JObject body = new JObject();
            body["user_uid"] = userUID.ToString();
            body["group_uid"] = userGroupUID.ToString();
            body["group_level"] = strGroupLevel ?? "";
            conn.Send(MQWire.Make(MQWire.LOGIN, body));
        }

        /// <summary>
        /// Closes the session's link on purpose: no disconnect notice and no reconnect. The
        /// session entry stays, so InitMOMStub can link it again.
        /// </summary>
        public void StubDisconnect(Guid nSMKey)
        {
            MQConnection conn;
            lock (m_lockObj)
            {
                MQSession session = FindSession(nSMKey);
                if (session == null)
                    return;
                // Flag set before Close so the resulting Disconnected event is ignored and a
                // running reconnect loop ends at its next check.
                session.m_bStopped = true;
                conn = session.m_Conn;
                session.m_Conn = null;
            }
            if (conn != null)
                conn.Close();
        }

        /// <summary>
        /// Closes every link on purpose and forgets every session.
        /// </summary>
        public void ClearAllSession()
        {
            List<MQConnection> lstConn = new List<MQConnection>();
            lock (m_lockObj)
            {
                foreach (MQSession session in m_lstSession)
                {
                    session.m_bStopped = true;
                    if (session.m_Conn != null)
                        lstConn.Add(session.m_Conn);
                    session.m_Conn = null;
                }
                // Removal from the list also ends any ReconnectLoop, which checks membership after
                // each sleep.
                m_lstSession.Clear();
            }
            foreach (MQConnection conn in lstConn)
                conn.Close();
        }

        #region link
        private MQConnection CreateConnection()
        {
            MQConnection conn = new MQConnection();
            // Both handlers resolve the session through m_Conn, so events from a connection not
            // yet stored in a session are ignored.
            conn.LineReceived += OnLine;
            conn.Disconnected += OnDisconnected;
            return conn;
        }

        /// <summary>
        /// Takes the lock itself, unlike FindSession.
        /// </summary>
        private MQSession FindSessionByConn(MQConnection conn)
        {
            lock (m_lockObj)
            {
                for (int i = 0; i < m_lstSession.Count; i++)
                {
                    if (m_lstSession[i].m_Conn == conn)
                        return m_lstSession[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Null session id or client IP go out as empty strings; the user and group Guids use their
        /// default string form.
        /// </summary>
        private void SendHello(MQSession session, MQConnection conn)
        {
            if (conn == null)
                return;
            JObject body = new JObject();
            body["session"] = session.m_strSessionID ?? "";
            body["client_ip"] = session.m_strClientIP ?? "";
            body["user_uid"] = session.m_UserUID.ToString();
            body["group_uid"] = session.m_UserGroupUID.ToString();
            conn.Send(MQWire.Make(MQWire.HELLO, body));
        }

        /// <summary>
        /// Takes the session out of service under the lock, then starts two background threads so
        /// the event handler returns at once.
        /// </summary>
        private void OnDisconnected(MQConnection conn)
        {
            MQSession session;
            Guid nSMKey;
            lock (m_lockObj)
            {
                session = null;
                for (int i = 0; i < m_lstSession.Count; i++)
                {
                    if (m_lstSession[i].m_Conn == conn)
                        session = m_lstSession[i];
                }
                // A link closed on purpose (or already replaced) is not reported.
                if (session == null || session.m_bStopped || session.m_bReconnecting)
                    return;
                // Clearing the link and setting m_bReconnecting together make any further
                // Disconnected event for this connection return early.
                session.m_Conn = null;
                session.m_bReconnecting = true;
                nSMKey = session.m_nSMKey;
            }

            LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, string.Format("[MQManager] broker link lost ({0}:{1})", session.m_strHost, session.m_nPort));

            // The thread captures the session object rather than its key, so a ChangeSMKey during
            // retries is followed.
            Thread reconnect = new Thread(() => ReconnectLoop(session));
            reconnect.IsBackground = true;
            reconnect.Name = "MQManager reconnect";
            reconnect.Start();

            // NotifyMOMDisconnect may hold its thread (it opens a message box), so it gets its own.
            Thread notify = new Thread(() =>
            {
                try
                {
                    m_DataMan.NotifyMOMDisconnect(nSMKey);
                }
                catch (Exception ex)
                {
                    LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, "[EXCEPTION] NotifyMOMDisconnect : " + ex.Message);
                }
            });
            notify.IsBackground = true;
            notify.Start();
        }

        /// <summary>
        /// Retries with no attempt limit until a connect succeeds or the session is stopped or
        /// removed. Example: if the broker returns 10 s after the drop, tries at about 3, 6 and 9 s
        /// fail and the one near 12 s succeeds, ignoring time spent in failed connects.
        /// </summary>
        private void ReconnectLoop(MQSession session)
        {
            while (true)
            {
                Thread.Sleep(RECONNECT_INTERVAL);
                string strHost;
                int nPort;
                lock (m_lockObj)
                {
                    // Checked after every sleep, so StubDisconnect, ClearAllSession or ChangeSMKey
                    // end the loop within one interval plus any connect in progress.
                    if (session.m_bStopped || !m_lstSession.Contains(session))
                    {
                        session.m_bReconnecting = false;
                        return;
                    }
                    strHost = session.m_strHost;
                    nPort = session.m_nPort;
                }

                MQConnection conn = CreateConnection();
                if (!conn.Connect(strHost, nPort, CONNECT_TIMEOUT))
                    continue;

                Guid nSMKey;
                lock (m_lockObj)
                {
                    session.m_bReconnecting = false;
                    // A session stopped or removed during the connect stays stopped, and the new
                    // link is not stored.
                    if (session.m_bStopped || !m_lstSession.Contains(session))
                    {
                        session.m_bStopped = true;
                    }
                    else
                    {
                        session.m_Conn = conn;
                        session.m_strClientIP = conn.m_strLocalIp;
                    }
                    // Key read under the lock because ChangeSMKey may have changed it since the
                    // drop.
                    nSMKey = session.m_nSMKey;
                }
                // The new link is kept only if it was stored above; otherwise it is closed while
                // detached, so its drop is not reported.
                if (session.m_Conn != conn)
                {
                    conn.Close();
                    return;
                }

                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, string.Format("[MQManager] broker link back ({0}:{1})", strHost, nPort));
                // The hello goes out before NotifyMOMReconnect runs, so the broker has the session
                // id and user before the login is posted again.
                SendHello(session, conn);
                try
                {
                    // DataMan posts the login again on this key.
                    m_DataMan.NotifyMOMReconnect(nSMKey);
                }
                catch (Exception ex)
                {
                    LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, "[EXCEPTION] NotifyMOMReconnect : " + ex.Message);
                }
                return;
            }
        }
        #endregion

        #region dispatch
        /// <summary>
        /// Called for each received line. Lines from a link no longer attached to a session are
        /// dropped, and both parse failures and handler exceptions are logged, so one bad message
        /// does not stop later ones.
        /// </summary>
        private void OnLine(MQConnection conn, string strLine)
        {
            MQSession session = FindSessionByConn(conn);
            if (session == null)
                return;

            string strKind;
            JToken body;
            if (!MQWire.Parse(strLine, out strKind, out body))
            {
                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, "[MQManager] unreadable broker message : " + strLine);
                return;
            }

            try
            {
                // Uses the session's current key, so messages after ChangeSMKey are reported under
                // the new key.
                Dispatch(session.m_nSMKey, strKind, body);
            }
            catch (Exception ex)
            {
                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, string.Format("[EXCEPTION] MQManager {0} : {1}", strKind, ex.Message));
            }
        }

        /// <summary>
        /// Most kinds pass the server key; entity, channel, ordering, progress and object event
        /// updates are called without it. Unknown kinds are logged and ignored.
        /// </summary>
        private void Dispatch(Guid nSMKey, string strKind, JToken body)
        {
            switch (strKind)
            {
                case MQWire.DB_UPDATE:
                    m_DataMan.NotifySMDBUpdate(nSMKey, ToDBUpdate(body));
                    break;
                case MQWire.UPDATE_ENTITIES:
                    m_DataMan.NotifyUpdateEntities(ToDBUpdateList(body));
                    break;
                case MQWire.UPDATE_CHANNELS:
                    m_DataMan.NotifyUpdateChannels(ToDBUpdateList(body));
                    break;
                case MQWire.ASSIGN_UPDATE:
                    m_DataMan.NotifyAssignUpdate(nSMKey, body.ToObject<StwDBUpdateMsg>(m_Serializer));
                    break;
                case MQWire.MAPPING_UPDATE:
                    {
                        JToken mapping = body["mapping"];
                        // A missing delete member means false, and a missing mapping member passes
                        // null.
                        bool bDelete = body["delete"] != null && (bool)body["delete"];
                        m_DataMan.NotifyMappingUpdate(nSMKey, mapping == null ? null : mapping.ToObject<MappingListUpdateList>(m_Serializer), bDelete);
                        break;
                    }
                case MQWire.CHILD_FEDERATION_ASSIGN:
                    m_DataMan.NotifyChildFederationAssignUpdate(nSMKey, body.ToObject<StwChildFederationAssignUpdateMsg>(m_Serializer));
                    break;
                case MQWire.ANNOUNCEMENT:
                    m_DataMan.NotifyAnnouncement(nSMKey, (string)body["id"], (string)body["date"]);
                    break;
                case MQWire.EVENT_LOG:
                    m_DataMan.NotifyEventLog(nSMKey, body.ToObject<Log>(m_Serializer));
                    break;
                case MQWire.ACTION_MESSAGE:
                    m_DataMan.NotifyActionMessage(nSMKey, body.ToObject<EventActionInfo>(m_Serializer));
                    break;
                case MQWire.PTZ_AUTHORITY:
                    m_DataMan.NotifyPTZAuthority(nSMKey, body.ToObject<PtzAuthority>(m_Serializer));
                    break;
                case MQWire.CHANGE_MEDIAGATEWAY:
                    m_DataMan.NotifyChangeMediagateway(nSMKey, body.ToObject<ChangeMediagatewayInfo>(m_Serializer));
                    break;
                case MQWire.MGMT_DISCONNECT:
                    {
                        // NotifyMGMTDisconnect opens a message box; the link keeps reading meanwhile.
                        int nErr = (int)body["error"];
                        ThreadPool.QueueUserWorkItem(o =>
                        {
                            try
                            {
                                m_DataMan.NotifyMGMTDisconnect(nSMKey, nErr);
                            }
                            catch (Exception ex)
                            {
                                LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, "[EXCEPTION] NotifyMGMTDisconnect : " + ex.Message);
                            }
                        });
                        break;
                    }
                case MQWire.ORDERING:
                    m_DataMan.NotifyOrdering(body.ToObject<List<ordering>>(m_Serializer));
                    break;
                case MQWire.DB_INIT_PROGRESS:
                    // Progress is read as an unsigned integer.
                    m_DataMan.NotifyDBInitializeProgress((uint)body["progress"]);
                    break;
                case MQWire.OBJECT_EVENT:
                    m_DataMan.NotifyUpdateObjectEvent(body.ToObject<EventObj>(m_Serializer));
                    break;
                default:
                    LogManager.OutputDebugString(LOG_CATEGORY.LOG_MECH, this, "[MQManager] unknown broker message kind : " + strKind);
                    break;
            }
        }

        /// <summary>
        /// A DB update may name its uid_type by the UID_TYPE member name ("UID_CAMERA"); it is
        /// turned into the number here.
        /// </summary>
        private STW_CMS_DB_UPDATE ToDBUpdate(JToken item)
        {
            // A numeric uid_type is left as it is. A string that names no member makes Enum.Parse
            // throw, and OnLine logs and drops the whole message.
            JToken uidType = item["uid_type"];
            if (uidType != null && uidType.Type == JTokenType.String)
            {
                // Rewrites the received token itself before it is deserialized.
                item["uid_type"] = (int)(UID_TYPE)Enum.Parse(typeof(UID_TYPE), (string)uidType);
            }
            return item.ToObject<STW_CMS_DB_UPDATE>(m_Serializer);
        }

        private List<STW_CMS_DB_UPDATE> ToDBUpdateList(JToken body)
        {
            List<STW_CMS_DB_UPDATE> lst = new List<STW_CMS_DB_UPDATE>();
            // The body must be a JSON array, or the cast throws. One bad item also drops the whole
            // list, because the exception reaches OnLine.
            foreach (JToken item in (JArray)body)
            {
                lst.Add(ToDBUpdate(item));
            }
            return lst;
        }
        #endregion
    }
}
