namespace CommonLib
{
    /// <summary>
    /// Result codes (RequestObj.m_nResCode, EventObj.m_nResCode and the int results of the web
    /// calls). Every success name is 0, except REQ_OK, which is the HTTP 200 that the web list
    /// calls return on success (tested beside ENUM_RESPONSE_CODE.RESPONSE_SUCCESS). Codes that are
    /// compared with an HTTP status (NW_ERR_LOGIN_LOCK, NW_ERR_LOGIN_LOCK_WARNING) carry that
    /// status number.
    /// </summary>
    public enum RES_CODE
    {
        RES_OK = 0,
        OK = 0,
        SUCCESS = 0,
        RES_CODE_SUCCESS = 0,

        NONE = 1,
        FAILURE = 2,
        PROGRESS = 3,
        NO_DATA = 4,
        WRONG_FORMAT = 5,
        REQ_INVALIDATE_PARAM = 6,
        SUB_OPERATION_FAILED = 7,
        ERR_EXCEPTION_RESULT = 8,
        ERR_MEMORY_ALLOCATION_FAILED = 9,
        REQUEST_FAIL_FROM_SERVER = 10,
        NOT_LOGGED_IN_YET = 11,
        ALREADY_LOGIN = 12,

        REQ_OK = 200,

        NW_ERR_LOGIN_LOCK = 712,
        NW_ERR_LOGIN_LOCK_WARNING = 713,

        NW_ERR_NOT_LOGIN = 1001,
        NW_ERR_SERVER_INTERNAL = 1002,
        NW_SVC_NOT_INITIALIZED = 1003,
        NW_ERR_AP_NEED_ACTIVE = 1004,
        NW_ERR_AP_CLEARD = 1005,
        NW_ERR_COMMON_2ND_COMFIRM = 1006,

        RES_CODE_INVALID_PASSWORD = 1101,
        RES_CODE_ACCOUNT_LOCKED = 1102,

        VMD_LOGIN_FAILED = 1201,
        VMD_USERGROUP_IS_INVALID = 1202,
        tcp_ssl_fail = 1203,

        GWSM_ERR_MGMT = 1301,
        GSM_SEND_HEARTBEAT_FAIL = 1302,
        GSM_SEND_HEARTBEAT_FAIL_RETRY = 1303,
        CHANNEL_ERR_MSG = 1304,
        CHANNEL_NOT_CONNECTED = 1305,

        MM_SERVICE_PORT_INVALID = 1401,
        MM_FILE_TRANSFER_NOT_FOUND_FILE = 1402,

        SMART_M_SERVER_LICENSE_INVALID = 1501,
        FMS_LICENSE_INVALID = 1502,

        SV_CONFIG_IMPORT_COMPLETE_WARNING_2 = 1602,
        SV_CONFIG_IMPORT_COMPLETE_WARNING_4 = 1604,
    }

    /// <summary>
    /// Success of the web list calls (the HTTP status they return).
    /// </summary>
    public enum ENUM_RESPONSE_CODE
    {
        RESPONSE_SUCCESS = 200,
    }

    /// <summary>
    /// Results of the liveness probe (IsAliveServer_withSSL): 0 is alive on the plain port,
    /// RESULT_NORMAL is alive with SSL, CODE_C_MM_UNKNOWN_PROTOCOL is undecided.
    /// </summary>
    public enum RESPONSE_CODE
    {
        RESULT_NORMAL = 1,
        CODE_C_MM_UNKNOWN_PROTOCOL = 2,
    }

    public enum RETURN_TYPE
    {
        RET_OK = 0,
    }

    /// <summary>
    /// RESULT of a web reply body (ResultStubModel.RESULT).
    /// </summary>
    public enum WEB_ERRORS
    {
        WEB_ERROR_SUCCESS = 0,
    }

    /// <summary>
    /// Results of the web adaptor calls, returned as int.
    /// </summary>
    public static class AdaptorErrors
    {
        public const int ERR_ADAPTOR_SUCCESS = 0;
        public const int ERR_ADAPTOR_NETWORK_ERROR = (int)RES_CODE.NW_SVC_NOT_INITIALIZED;
    }

    /// <summary>
    /// Key-manager login errors. KEY_MAN_SVC_EXIST_ASSET is the HTTP status the server answers
    /// when a login session document already exists; it is reported as the incorrect-password
    /// code, which is RES_CODE.RES_CODE_INVALID_PASSWORD.
    /// </summary>
    public enum KEY_MAN_SVC_ERR
    {
        KEY_MAN_SVC_EXIST_ASSET = 409,
        KEY_MAN_SVC_ERR_INCORRECT_PWD = RES_CODE.RES_CODE_INVALID_PASSWORD,
    }

    public enum SITE_CONNECT_ERROR
    {
        SUCCESS = 0,
    }

    /// <summary>
    /// Status codes of the broker link, reported as a RES_CODE number.
    /// </summary>
    public enum STATUS_CODE
    {
        MSG_BROKER_ERROR = 1306,
    }

    public enum SYSTEM_ERROR_ID
    {
        FATAL_ERROR = 1,
    }

    public enum FUNC_CODE
    {
        SERVER_LOGOUT = 0x40,
    }
}
