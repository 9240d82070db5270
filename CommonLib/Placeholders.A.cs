// PLACEHOLDER owned by helper A: empty declarations so the whole tree compiles while it is written.
// The owner replaces each with the real type in its own file and deletes this file before it finishes.
namespace CommonLib
{
    public enum ADDRESS_TYPE { }
    public enum ANNOUNCEMENT_QUERY_TYPE { }
    public enum BASE_TYPE { }
    public enum CHANNEL_SUB_TYPE { }
    public enum CHANNEL_TYPE { }
    public enum CONFIRM_STATUS { }
    public enum CONFIRM_TIME_TYPE { }
    public enum DATABASE_TRANS_ID { }
    public enum DB_OPERATION { }
    public enum DB_TABLE_TYPE { }
    public enum DEF_CAP { }
    public enum DEF_VALUE { }
    public enum DEVICE { }
    public enum ENTITY_STATUS { }
    public enum ENTITY_TYPE { }
    public enum ENUM_RESPONSE_CODE { }
    public enum ETC_TYPE { }
    public enum EVENT_OPERATION { }
    public enum EVENT_TYPE { }
    public enum FILE_TYPE { }
    public enum FUNC_CODE { }
    public enum KEY_MAN_SVC_ERR { }
    public enum LAYOUT_TYPE { }
    public enum LICENSE_CAP { }
    public enum LICENSE_FEATURE_ID { }
    public enum LOG_LEVEL { }
    public enum LOG_RANGE_VALUE { }
    public enum LOG_TYPE { }
    public enum MAN_TYPE { }
    public enum MASTER_LOG_TYPE { }
    public enum MODEL_TYPE { }
    public enum PARALLEL_PROC { }
    public enum PARAM_TYPE { }
    public enum PTZ_ACTION { }
    public enum PTZ_COMMAND { }
    public enum RECORDER_TYPE { }
    public enum REQ_TYPE { }
    public enum RESPONSE_CODE { }
    public enum RES_CODE { }
    public enum RETURN_TYPE { }
    public enum RG_EVENT_TYPE { }
    public enum SCREEN_MODE { }
    public enum SERVICE_STATUS { }
    public enum SITE_CONNECT_ERROR { }
    public enum STATUS_CODE { }
    public enum SUB_EVENT_TYPE { }
    public enum SUB_REQ_TYPE { }
    public enum SYSTEM_ERROR_ID { }
    public enum UID_TYPE { }
    public enum WEB_ERRORS { }
    public enum AdaptorErrors { }
    public enum EntityType { }
    public enum LogType { }
    public enum LayoutType { }
    public class RequestObj {  }
    public class EventObj {  }
    public class MediaObj {  }
}
namespace CommonLib.IManager
{
    public class BaseMan { public virtual int Request(ref RequestObj r) { return 0; } public virtual int OnResponse(RequestObj r) { return 0; } public virtual int OnEvent(EventObj e) { return 0; } public virtual int StartService() { return 0; } public virtual int StopService() { return 0; } public virtual int AcceptInput(IManInput i) { return 0; } }
    public class IManInput { }
    public class IManInputSink { public virtual int Request(ref RequestObj r) { return 0; } }
    public delegate int DeleRequestEx(ref RequestObj r);
}
