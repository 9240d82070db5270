using System;

namespace CommonLib
{
    /// <summary>
    /// Product model the client runs as (CommUtil.GetModelType). CMS, the management console, is
    /// 0, so an unset model is the console.
    /// </summary>
    public enum MODEL_TYPE
    {
        CMS = 0,
        VISION_PLAYER = 1,
        VISION_ADVANCED = 2,
        VISION_RS = 3,
        VISION_PLAYER_SERVER = 4,
        VMD = 5,
        EIT = 6,
        P5_School_Center = 7,
        NEW_MONITOR = 8,
        STREAMING_SERVER = 9,
        VMC = 10,
        VMX = 11,
        ES = 12,
        WEB = 13,
        I3_SWORDFISH = 14,
        USE_SHARE_LAYOUT_GROUP = 15,
        LOCAL_NVR = 16,
        FMS = 17,
        CLIENT_SDK = 18,
        PSIM = 19,
        MON = 20,
        MGR = 21,
        DECODER = 22,
    }

    /// <summary>
    /// Channel types of units and servers; the same numbers are the "type" of the server's
    /// component and channel records (BASE_TYPE, DEVICE and EntityType name the same numbers for
    /// the records they test). CHANNEL_RECORDER is 0, the type a unit has until one is set.
    /// </summary>
    public enum CHANNEL_TYPE
    {
        CHANNEL_RECORDER = 0,
        SERVER = 1,
        GROUP = 2,
        RECORD_SERVER = 3,
        MEDIA_GATEWAY = 4,
        HA_SERVER = 5,
        TRANSACTION_SERVER = 6,
        CHANNEL_TS = 6,
        EXTERNAL_COMPONENT = 7,
        ENCODING_DEVICE = 8,
        CAMERA = 9,
        SENSOR = 10,
        RELAY = 11,
        ANALOG_ALARM_OUT = 12,
        EPOS = 13,
        VIDEOWALL = 14,
        DECODERSERVER = 15,
        CHANNEL_DDNS_VMS = 16,
        CHANNEL_DDNS_CMS = 17,
    }

    /// <summary>
    /// The "type" numbers of server component and channel records, as CHANNEL_TYPE numbers them.
    /// </summary>
    public enum BASE_TYPE
    {
        CHANNEL_TYPE_DEVICE_GATEWAY = CHANNEL_TYPE.RECORD_SERVER,
        MGMT_MEDIAGATEWAY = CHANNEL_TYPE.MEDIA_GATEWAY,
        MGMT_HA = CHANNEL_TYPE.HA_SERVER,
        CHANNEL_TYPE_TS = CHANNEL_TYPE.TRANSACTION_SERVER,
        MGMT_ECS = CHANNEL_TYPE.EXTERNAL_COMPONENT,
        UNIT_TYPE_VIDEO = CHANNEL_TYPE.CAMERA,
        UNIT_TYPE_SENSOR = CHANNEL_TYPE.SENSOR,
        UNIT_TYPE_RELAY = CHANNEL_TYPE.RELAY,
        UNIT_TYPE_EPOS = CHANNEL_TYPE.EPOS,
    }

    /// <summary>
    /// Channel record types in the device lists, as CHANNEL_TYPE numbers them.
    /// </summary>
    public enum DEVICE
    {
        CAM = CHANNEL_TYPE.CAMERA,
        SENSOR = CHANNEL_TYPE.SENSOR,
        RELAY = CHANNEL_TYPE.RELAY,
        EPOS = CHANNEL_TYPE.EPOS,
    }

    /// <summary>
    /// Channel record types the web adaptor converts, as CHANNEL_TYPE numbers them.
    /// </summary>
    public enum EntityType
    {
        Camera = CHANNEL_TYPE.CAMERA,
        Sensor = CHANNEL_TYPE.SENSOR,
        Relay = CHANNEL_TYPE.RELAY,
        Pos = CHANNEL_TYPE.EPOS,
        DecodeServerMonitor = 18,
    }

    /// <summary>
    /// Types of entity records (live video, playback, talk sessions).
    /// </summary>
    public enum ENTITY_TYPE
    {
        LIVE_VIDEO = 1,
        PLAYBACK_VIDEO = 2,
        TALK = 3,
    }

    public enum CHANNEL_SUB_TYPE
    {
        PANO_CAMERA = 1,
    }

    /// <summary>
    /// Status of a unit: 0 inactive and 1 active (ETC_TYPE FLAG_STRING_FALSE / FLAG_STRING_TRUE
    /// cast), EXTERNAL for units of an external system.
    /// </summary>
    public enum ENTITY_STATUS
    {
        EXTERNAL = 2,
    }

    public enum ETC_TYPE
    {
        FLAG_STRING_FALSE = 0,
        FLAG_STRING_TRUE = 1,
    }

    public enum RECORDER_TYPE
    {
        RECORDER_DVR = 0,
        RECORDER_MG = 1,
        NETDECODER = 2,
        GROUP = 3,
    }

    /// <summary>
    /// Capability bits of a channel.
    /// </summary>
    [Flags]
    public enum DEF_CAP
    {
        DEF_CAP_GHOST_CHANNEL = 0x1,
    }

    /// <summary>
    /// Record types named in the broker's DB-update notices (uid_type). UID_TS is the number
    /// CHANNEL_TYPE.CHANNEL_TS has, which the device active/inactive notices test.
    /// </summary>
    public enum UID_TYPE
    {
        UID_SITE = 1,
        UID_USER_GROUP = 2,
        UID_USER = 3,
        UID_MANAGEMENT_SERVER = 4,
        UID_MEDIA_GATEWAY = 5,
        UID_TS = CHANNEL_TYPE.CHANNEL_TS,
        UID_MG_SERVER = 7,
        UID_RECORDER = 8,
        UID_CAMERA = 9,
        UID_SENSOR = 10,
        UID_ALARM_IN = 11,
        UID_CAMERA_MASK = 12,
        UID_EPOS = 13,
        UID_GISSERVER = 14,
        UID_LAYOUT = 15,
        UID_EMAIL = 16,
        UID_EVENT_ACTION = 17,
        UID_SCHEDULE = 18,
        UID_EVENT_TYPE = 19,
        UID_VMG = 20,
        UID_USER_SYSTEM = 21,
        UID_SVM_WALL = 22,
        UID_SVM_WALLLAYOUT = 23,
        UID_SVM_WALLLAYOUTSEQ = 24,
        UID_SVM_WALLSPOT = 25,
        UID_SVM_WALLTILESPOT = 26,
        UID_SVM_MONITORSEQ = 27,
        UID_SVM_MONITORSPOT = 28,
        UID_MQ_CH_LIVE_VIDEO = 29,
        UID_MQ_CH_PLAYBACK_VIDEO = 30,
        UID_MQ_CH_SPEAKER = 31,
    }

    /// <summary>
    /// Licence capability bits (LicenseHandler.CheckActivation / SetLicense).
    /// </summary>
    [Flags]
    public enum LICENSE_CAP
    {
        MULTI_SERVER = 0x01,
        TRANSCODING = 0x02,
        GIS = 0x04,
        AUGM_MAP_VIEWER = 0x08,
        REGISTER_MORE_MG = 0x10,
        REGISTER_MORE_FREE_NIW = 0x20,
    }

    /// <summary>
    /// Licence feature id as the server reports it (cast from its number).
    /// </summary>
    public enum LICENSE_FEATURE_ID
    {
    }

    /// <summary>
    /// Address kinds, the keys of a unit's address and port lists.
    /// </summary>
    public enum ADDRESS_TYPE
    {
        IP_DDNS = 1,
    }

    /// <summary>
    /// Fixed and loaded default values. The Guids without an initializer are filled in as the
    /// objects load (management server, top site, login user group and user, local system).
    /// </summary>
    public static class DEF_VALUE
    {
        public const string CERTIFICATION_VMD_FILENAME = "VMDCert.pfx";

        public static readonly Guid DEFAULT_CLIENTCONFIG_GUID = new Guid("00000000-0000-0000-0000-00000000c0f1");
        public static readonly Guid DEFAULT_GISSERVER_GUID = new Guid("00000000-0000-0000-0000-00000000615a");

        public static Guid DEFAULT_MGMT_UID = Guid.Empty;
        public static Guid DEFAULT_SITE_UID = Guid.Empty;
        public static Guid DEFAULT_USER_GROUP_UID = Guid.Empty;
        public static Guid DEFAULT_USER_UID = Guid.Empty;
        public static Guid LOCAL_SYSTEM_GUID = Guid.Empty;

        /// <summary>Slot of the login server's web session in WebServiceManager.</summary>
        public const int LOGIN_MASTER_SESSION = 0;

        /// <summary>EventObj.m_nParam of the events raised while logging in to a server.</summary>
        public const int SERVER_LOGIN_FLAG = 0x100;
    }

    /// <summary>
    /// Layout kinds (Layout.m_nLayoutType). A normal layout is 0, whichever name tests it.
    /// </summary>
    public enum LAYOUT_TYPE
    {
        NORMAL = 0,
        LAYOUT = 0,
    }

    public enum LayoutType
    {
        BASIC = LAYOUT_TYPE.NORMAL,
    }

    /// <summary>
    /// Screen modes of a layout; 0 is the plain split screen.
    /// </summary>
    public enum SCREEN_MODE
    {
        SCREEN_MULTI_COMBO = 1,
        SCREEN_MAP = 2,
        SCREEN_FULL_ZOOM_EVENT_MAP = 3,
        LAYOUT_MAP = 4,
        LAYOUT_CAI = 5,
        LAYOUT_OBJSEARCH = 6,
        FISHEYE1 = 7,
        FISHEYE2 = 8,
        PORCELAIN = 9,
    }

    public enum PTZ_COMMAND
    {
        PTZ_CGI = 1,
    }

    public enum PTZ_ACTION
    {
        CGI_GET_CAMERA_PRESET = 1,
        CGI_UPDATE_CAMERA_PRESET = 2,
        CGI_DEL_CAMERA_PRESET = 3,
    }

    /// <summary>
    /// Kinds of files moved with the server. Names of one kind share a value, so a file sent
    /// under one name is fetched under the other: the certificate names, and the panorama map
    /// names.
    /// </summary>
    public enum FILE_TYPE
    {
        CERT = 1,
        FILE_CERTIFICATION = 1,
        FILE_TYPE_VMD_CERTIFICATION = 1,
        Log_FILE = 2,
        EVENT_ACTION_BROADCAST_FILE = 3,
        PANORAMA_MAP_FILE = 4,
        FILE_CAMERA_PANO_MAP = 4,
    }

    /// <summary>
    /// Operations of the DB and mapping notices, numbered as the broker's DB-update operation
    /// (1 create, 2 update, 4 delete).
    /// </summary>
    public enum DB_OPERATION
    {
        INSERT = 1,
        DELETE = 4,
    }

    public enum EVENT_OPERATION
    {
        ADD = 1,
        DEL = 4,
    }

    /// <summary>
    /// Mapping table types of the mapping notices, next to DataMan's SITE_DEVICE_MAPPING (1024)
    /// to SITE_EXTERNAL_DEVICE_MAPPING (1027).
    /// </summary>
    public enum DB_TABLE_TYPE
    {
        USER_CHANNEL = 1028,
    }

    /// <summary>
    /// Values carried in EventObj.m_nParam.
    /// </summary>
    public enum PARAM_TYPE
    {
        TO_LOCAL = 0x10,
        RETURN_EVENT_TO_ORIGIN = 0x11,
    }

    public enum PARALLEL_PROC
    {
        PROC_DBUPDATE_ADD_MAP = 0x20,
    }

    public enum DATABASE_TRANS_ID
    {
        DTID_SITEASSIGN_CHANNEL_ADD = 0x30,
    }

    public enum ANNOUNCEMENT_QUERY_TYPE
    {
        ANNOUNCEMENT_QUERY_BY_KEY = 1,
    }
}
