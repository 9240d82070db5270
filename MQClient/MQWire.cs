using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MQClient
{
    /// <summary>
    /// The broker wire format, used by both ends of the link: one JSON object per line (UTF-8,
    /// ending in "\n"), {"kind":"<kind>","body":<any JSON value>}. The body is whatever the kind
    /// carries: an object, an array, or nothing (null).
    /// </summary>
    public static class MQWire
    {
        // client -> broker
        public const string HELLO = "hello";                // {"session":..., "client_ip":..., "user_uid":..., "group_uid":...}
        public const string LOGIN = "login";                // {"user_uid":..., "group_uid":..., "group_level":...}

        // broker -> client
        public const string DB_UPDATE = "dbupdate";                         // STW_CMS_DB_UPDATE
        public const string UPDATE_ENTITIES = "entities";                   // [STW_CMS_DB_UPDATE, ...]
        public const string UPDATE_CHANNELS = "channels";                   // [STW_CMS_DB_UPDATE, ...]
        public const string ASSIGN_UPDATE = "assign";                       // StwDBUpdateMsg
        public const string MAPPING_UPDATE = "mapping";                     // {"delete":bool, "mapping":MappingListUpdateList}
        public const string CHILD_FEDERATION_ASSIGN = "childfederationassign"; // StwChildFederationAssignUpdateMsg
        public const string ANNOUNCEMENT = "announcement";                  // {"id":"...", "date":"..."}
        public const string EVENT_LOG = "eventlog";                         // Log
        public const string ACTION_MESSAGE = "actionmessage";               // EventActionInfo
        public const string PTZ_AUTHORITY = "ptzauthority";                 // PtzAuthority
        public const string CHANGE_MEDIAGATEWAY = "changemediagateway";     // ChangeMediagatewayInfo
        public const string MGMT_DISCONNECT = "mgmtdisconnect";             // {"error":int}
        public const string ORDERING = "ordering";                          // [ordering, ...]
        public const string DB_INIT_PROGRESS = "dbinitprogress";            // {"progress":uint}
        public const string OBJECT_EVENT = "objectevent";                   // EventObj

        public static string Make(string strKind, object body)
        {
            JObject msg = new JObject();
            msg["kind"] = strKind;
            msg["body"] = body == null ? JValue.CreateNull() : (body is JToken ? (JToken)body : JToken.FromObject(body));
            return msg.ToString(Formatting.None);
        }

        /// <summary>
        /// Reads one line. False when it is not a JSON object with a string "kind".
        /// </summary>
        public static bool Parse(string strLine, out string strKind, out JToken body)
        {
            strKind = null;
            body = null;
            try
            {
                JObject msg = JObject.Parse(strLine);
                JToken kind = msg["kind"];
                if (kind == null || kind.Type != JTokenType.String)
                    return false;
                strKind = (string)kind;
                body = msg["body"];
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }
    }
}
