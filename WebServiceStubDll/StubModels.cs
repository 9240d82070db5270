using System.Collections.Generic;

namespace WebServiceStubDll
{
    // JSON models of the management server's web API. Every field is a public field; the JSON
    // property name is the field name. Uids travel as strings ("guid"), types as numbers.

    /// <summary>
    /// A server component (recorder, media gateway, transaction server, decoder server, video
    /// wall, HA server, external server...). Device specific values go in properties.
    /// </summary>
    public class ComponentStubModel
    {
        public string guid;
        public string systemGuid;
        public string parentGuid;
        public long type;
        public long subType;
        public string name;
        public string description;
        public string model;
        public string address;
        public int port;
        public string user;
        public string password;
        public int status;
        public bool extension;
        public Dictionary<string, string> properties;
        public List<ChannelStubModel> ChannelList;
        /// <summary>The client object's own JSON (kept so a record reads back whole).</summary>
        public string data;
    }

    public class ComponentListStubModel
    {
        public List<ComponentStubModel> ComponentList;
    }

    /// <summary>
    /// A channel of a component (camera, sensor, relay, POS, decoder monitor, wall monitor...).
    /// </summary>
    public class ChannelStubModel
    {
        public string guid;
        public string componentGuid;
        public long type;
        public long subType;
        public string name;
        public string description;
        public int number;
        public int status;
        public Dictionary<string, string> properties;
        public List<EntityStubModel> EntityList;
        /// <summary>The client object's own JSON (kept so a record reads back whole).</summary>
        public string data;
    }

    public class ChannelListStubModel
    {
        public List<ChannelStubModel> ChannelList;
    }

    /// <summary>
    /// An entity of a channel (live video, playback video, talk...).
    /// </summary>
    public class EntityStubModel
    {
        public string guid;
        public string channelGuid;
        public string componentGuid;
        public long type;
        public string name;
        public int number;
        public Dictionary<string, string> properties;
        /// <summary>The client object's own JSON (kept so a record reads back whole).</summary>
        public string data;
    }

    public class PagenationStubModel
    {
        public int Nexthas;
    }

    /// <summary>
    /// A device as the device list returns it: its component fields and its channels.
    /// </summary>
    public class DeviceStubModel
    {
        public string guid;
        public string systemGuid;
        public string parentGuid;
        public long type;
        public string name;
        public string model;
        public string address;
        public int port;
        public int status;
        public Dictionary<string, string> properties;
        public ChannelListStubModel ChannelList;
    }

    public class DeviceListStubModel
    {
        public List<DeviceStubModel> DeviceList;
        public PagenationStubModel Pagenation;
    }

    /// <summary>
    /// One row of a site or user group assignment.
    /// </summary>
    public class AssignStubModel
    {
        public string guid;
        public string channelGuid;
        public int channelType;
        public string componentGuid;
    }

    public class ChannelMappingStubModel
    {
        public string guid;
        public string channelGuid;
        public string componentGuid;
        public string serverGuid;
        public long type;
    }

    public class MediaGatewayMappingStubModel
    {
        public string mediaGatewayGuid;
        public string serverGuid;
        public List<string> ChannelList;
    }

    public class DDNSStubModel
    {
        public string type;
        public string address;
        public int port;
        public string user;
        public string password;
        public string host;
        public int result;
    }

    public class GisServerStubModel
    {
        public string guid;
        public string name;
        public string address;
        public int port;
        public string user;
        public string password;
    }

    public class ComponentStatusStubModel
    {
        public string oid;
        public string guid;
        public int status;
    }

    public class RegisterResStubModel
    {
        public string UID;
        public int RESULT;
    }

    public class ResultStubModel
    {
        public int RESULT;
        public string MESSAGE;
    }

    public class TsmResponseStubModel
    {
        public string code;
        public string message;
    }

    /// <summary>
    /// One licence (feature) entry.
    /// </summary>
    public class LicenseStubModel
    {
        public string name;
        public string key;
        public int count;
        public int status;
        /// <summary>The client object's own JSON (kept so a record reads back whole).</summary>
        public string data;
    }

    public class LicenseListStubModel
    {
        public List<LicenseStubModel> LicenseList;
    }

    /// <summary>
    /// A type configuration value (used to update a licence).
    /// </summary>
    public class TypeConfigStubModel
    {
        public string type;
        public string key;
        public string value;
    }

    public class RecordScheduleStubModel
    {
        public string UID;
        public string Name;
        public string Description;
        public int Type;
        public string Schedule;
        /// <summary>The client object's own JSON (kept so a record reads back whole).</summary>
        public string data;
    }

    public class RecordScheduleListStubModel
    {
        public List<RecordScheduleStubModel> RecordingSchedule;
    }

    public class EventTypeStubModel
    {
        public uint value;
        public string name;
        public string description;
        public int category;
        public int level;
        public bool use;
        public bool sound;
        public int action;
        /// <summary>The client object's own JSON (kept so a record reads back whole).</summary>
        public string data;
    }

    public class EventTypeListStubModel
    {
        public List<EventTypeStubModel> EventType;
    }

    /// <summary>
    /// A spot (a cell of a wall, monitor or tile layout showing a channel).
    /// </summary>
    public class SpotStubModel
    {
        public string guid;
        public string parentGuid;
        public string type;
        public string name;
        public int index;
        public int x;
        public int width;
        public int height;
        public string channelGuid;
        public string componentGuid;
        public Dictionary<string, string> properties;
        /// <summary>The client object's own JSON (kept so a record reads back whole).</summary>
        public string data;
    }

    public class SpotListStubModel
    {
        public List<SpotStubModel> SpotList;
    }

    /// <summary>
    /// A sequence (a timed list of layouts or spots shown in turn).
    /// </summary>
    public class SequenceStubModel
    {
        public string guid;
        public string parentGuid;
        public string type;
        public string name;
        public Dictionary<string, string> properties;
        /// <summary>The client object's own JSON (kept so a record reads back whole).</summary>
        public string data;
    }

    public class SequenceListStubModel
    {
        public List<SequenceStubModel> LayoutList;
    }

    public class WallLayoutStubModel
    {
        public string guid;
        public string parentGuid;
        public string name;
        public int rows;
        public List<SpotStubModel> SpotList;
        public Dictionary<string, string> properties;
        /// <summary>The client object's own JSON (kept so a record reads back whole).</summary>
        public string data;
    }

    public class WallLayoutListStubModel
    {
        public List<WallLayoutStubModel> LayoutList;
    }
}
