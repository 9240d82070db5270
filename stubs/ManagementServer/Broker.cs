// STAND-IN: the message broker of the stand-in management server. It is not the product's broker;
// it only keeps the client's broker link (MQClient / DllDataMan.MQManager) busy with the same
// messages, in the wire format of MQClient.MQWire: one JSON object a line,
// {"kind":"<kind>","body":<json>}.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using MQClient;
using Newtonsoft.Json.Linq;

namespace ManagementServer
{
    /// <summary>
    /// Listens on 127.0.0.1:7676 and 127.0.0.1:61616 (the two broker ports the client uses) and
    /// keeps every connected client. A client says hello with its session id
    /// ({"kind":"hello","body":{"session":...}}) and then "login"; the broker only records them.
    /// RecordChanged pushes a DB-update message for a changed record to every client; Command
    /// pushes any message a try or a test writes.
    /// </summary>
    public static class Broker
    {
        private static readonly int[] PORTS = { 7676, 61616 };

        private class Client
        {
            public MQConnection m_Conn;
            public string m_strSession = "";
            public string m_strUserUID = "";
        }

        private static readonly object s_Lock = new object();
        private static readonly List<Client> s_lstClient = new List<Client>();
        private static readonly List<TcpListener> s_lstListener = new List<TcpListener>();

        // Record route collection -> the UID_TYPE member name its DB update carries (the client
        // turns the name into the number): the v2 collections (/v2/<name>/<uid>) here, the
        // client's "/V1/Domain/<type name>/<uid>" unit routes in s_dicDomainUidType.
        private static readonly Dictionary<string, string> s_dicUidType = new Dictionary<string, string>
        {
            { "users", "UID_USER" },
            { "usergroups", "UID_USER_GROUP" },
            { "sites", "UID_SITE" },
            { "layouts", "UID_LAYOUT" },
            { "emails", "UID_EMAIL" },
            { "schedules", "UID_SCHEDULE" },
            { "recording_schedules", "UID_SCHEDULE" },
            { "event_types", "UID_EVENT_TYPE" },
            { "event_actions", "UID_EVENT_ACTION" },
            { "mediagateways", "UID_MEDIA_GATEWAY" },
            { "components", "UID_RECORDER" },
        };

        private static readonly Dictionary<string, string> s_dicDomainUidType = new Dictionary<string, string>
        {
            { "user", "UID_USER" },
            { "usergroup", "UID_USER_GROUP" },
            { "site", "UID_SITE" },
            { "layout", "UID_LAYOUT" },
            { "email", "UID_EMAIL" },
            { "eventactiontable", "UID_EVENT_ACTION" },
            { "recordschedule", "UID_SCHEDULE" },
            { "mediagateway", "UID_MEDIA_GATEWAY" },
            { "recorder", "UID_RECORDER" },
            { "camera", "UID_CAMERA" },
            { "sensor", "UID_SENSOR" },
            { "epos", "UID_EPOS" },
            { "gisserverinfo", "UID_GISSERVER" },
            { "managementserver", "UID_MANAGEMENT_SERVER" },
        };

        public static void Start()
        {
            foreach (int nPort in PORTS)
            {
                TcpListener listener = new TcpListener(IPAddress.Loopback, nPort);
                listener.Start();
                lock (s_Lock)
                {
                    s_lstListener.Add(listener);
                }
                Thread accept = new Thread(() => AcceptLoop(listener));
                accept.IsBackground = true;
                accept.Name = "Broker accept " + nPort;
                accept.Start();
            }
            Console.WriteLine("broker listening on 127.0.0.1:" + string.Join(", :", PORTS));
        }

        private static void AcceptLoop(TcpListener listener)
        {
            while (true)
            {
                TcpClient tcp;
                try
                {
                    tcp = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Client client = new Client();
                client.m_Conn = new MQConnection(tcp);
                client.m_Conn.LineReceived += (conn, strLine) => OnLine(client, strLine);
                client.m_Conn.Disconnected += conn =>
                {
                    lock (s_Lock)
                    {
                        s_lstClient.Remove(client);
                    }
                };
                lock (s_Lock)
                {
                    s_lstClient.Add(client);
                }
                client.m_Conn.Start();
            }
        }

        private static void OnLine(Client client, string strLine)
        {
            string strKind;
            JToken body;
            if (!MQWire.Parse(strLine, out strKind, out body))
                return;
            if (strKind == MQWire.HELLO && body is JObject)
            {
                client.m_strSession = (string)body["session"] ?? "";
            }
            else if (strKind == MQWire.LOGIN && body is JObject)
            {
                client.m_strUserUID = (string)body["user_uid"] ?? "";
            }
        }

        private static void Push(string strLine)
        {
            List<Client> lstClient;
            lock (s_Lock)
            {
                lstClient = new List<Client>(s_lstClient);
            }
            foreach (Client client in lstClient)
            {
                client.m_Conn.Send(strLine);
            }
        }

        /// <summary>
        /// A record of the store changed (strPath: its lower-case route, strMethod: the HTTP
        /// method). Records under a known collection become a "dbupdate" message (operation 1
        /// add for POST, 2 update for PUT/PATCH, 4 delete for DELETE, uid = the record's Guid,
        /// parent_uid = the Guid above it, uid_type by collection); channel updates become a
        /// "channels" message. Other routes push nothing.
        /// </summary>
        public static void RecordChanged(string strPath, string strMethod)
        {
            int nOperation;
            switch ((strMethod ?? "").ToUpperInvariant())
            {
                case "POST": nOperation = 1; break;
                case "PUT":
                case "PATCH": nOperation = 2; break;
                case "DELETE": nOperation = 4; break;
                default: return;
            }

            // The last Guid segment is the record, the Guid segment before it its parent, and the
            // segment right before the record its collection.
            string[] segs = strPath.Trim('/').Split('/');
            int nUid = -1;
            for (int i = segs.Length - 1; i >= 0; i--)
            {
                Guid g;
                if (Guid.TryParse(segs[i], out g))
                {
                    nUid = i;
                    break;
                }
            }
            if (nUid < 1 || nUid != segs.Length - 1)
                return;
            string strCollection = segs[nUid - 1];
            string strParent = null;
            for (int i = nUid - 2; i >= 0; i--)
            {
                Guid g;
                if (Guid.TryParse(segs[i], out g))
                {
                    strParent = segs[i];
                    break;
                }
            }

            JObject update = new JObject();
            update["operation"] = nOperation;
            update["uid"] = segs[nUid];
            update["parent_uid"] = strParent;
            update["request_uid"] = "";

            if (strCollection == "channels")
            {
                if (nOperation == 4)
                {
                    update["uid_type"] = "UID_CAMERA";
                    Push(MQWire.Make(MQWire.DB_UPDATE, update));
                }
                else
                {
                    Push(MQWire.Make(MQWire.UPDATE_CHANNELS, new JArray(update)));
                }
                return;
            }

            // Only the record's own route counts: /v2/<collection>/.../<uid> or
            // /v1/domain/<type>/<uid> (federation sites and other /v1 routes push nothing).
            string strUidType;
            Dictionary<string, string> dicUidType = null;
            if (segs[0] == "v2")
                dicUidType = s_dicUidType;
            else if (segs[0] == "v1" && segs.Length == 4 && segs[1] == "domain")
                dicUidType = s_dicDomainUidType;
            if (dicUidType == null || !dicUidType.TryGetValue(strCollection, out strUidType))
                return;
            update["uid_type"] = strUidType;
            Push(MQWire.Make(MQWire.DB_UPDATE, update));
        }

        /// <summary>
        /// One console line "&lt;kind&gt; &lt;json body&gt;" pushed to every client as
        /// {"kind":kind,"body":body}, e.g. `announcement {"id":"1","date":"2024-01-01"}`,
        /// `eventlog {...}`, `ptzauthority {...}`, `dbupdate {"operation":2,"uid":"...","uid_type":"UID_SITE"}`.
        /// `disconnect` drops every client connection instead (the clients see the link drop and
        /// reconnect).
        /// </summary>
        public static void Command(string strLine)
        {
            if (strLine == null)
                return;
            strLine = strLine.Trim();
            if (strLine.Length == 0)
                return;

            int nSpace = strLine.IndexOf(' ');
            string strKind = nSpace < 0 ? strLine : strLine.Substring(0, nSpace);
            string strBody = nSpace < 0 ? "" : strLine.Substring(nSpace + 1).Trim();

            if (strKind == "disconnect")
            {
                List<Client> lstClient;
                lock (s_Lock)
                {
                    lstClient = new List<Client>(s_lstClient);
                }
                foreach (Client client in lstClient)
                {
                    client.m_Conn.Close();
                }
                Console.WriteLine("broker: dropped " + lstClient.Count + " client(s)");
                return;
            }

            JToken body = null;
            if (strBody.Length > 0)
            {
                try
                {
                    body = JToken.Parse(strBody);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("broker: bad json body: " + ex.Message);
                    return;
                }
            }
            Push(MQWire.Make(strKind, body));
        }
    }
}
