namespace CommonLib
{
    /// <summary>
    /// Log types. Each group sits inside its LOG_RANGE_VALUE range (operate 1000s, system 2000s,
    /// audit 3000s, alert 4000s, smart 6000s); LOG_UNKNOWN (0) is in none.
    /// </summary>
    public enum LOG_TYPE
    {
        LOG_UNKNOWN = 0,

        LOG_OPR_START_ALL = 1001,
        LOG_OPR_END_PLAYBACK = 1010,

        LOG_SYS_MAXIMUM_RECORD_RATE = 2001,
        LOG_SYS_MAXIMUM_TRANSFER_RATE = 2002,
        LOG_SYS_MEDIAGATEWAY_RECORD_THRESHOLD = 2003,
        LOG_SYS_MEDIAGATEWAY_TRANSFER_THRESHOLD = 2004,
        LOG_SYS_SVS_RECORD_THRESHOLD = 2005,
        LOG_SYS_SVS_TRANSFER_THRESHOLD = 2006,
        LOG_AGT_MAXIMUM_RECORD_RATE = 2007,
        ERROR = 2008,
        LOG_TYPE_LICENSE = 2009,

        LOGIN_FAIL = 3001,

        LOG_TYPE_ACTION_MSG_USER = 4001,
        LOG_TYPE_SEARCH_MSG_USER = 4002,

        LOG_SMART_WARN_DISK_AVAILABLE_THRESHOLD = 6001,
        LOG_SMART_CRITIC_DISK_AVAILABLE_THRESHOLD = 6002,
    }

    /// <summary>
    /// Bounds of the log type ranges, also sent to the server as the log's range.
    /// </summary>
    public enum LOG_RANGE_VALUE
    {
        LOG_SUB_OPERATE = 1000,
        LOG_SUB_SYSTEM = 2000,
        LOG_SUB_AUDIT = 3000,
        LOG_SUB_ALERT = 4000,
        LOG_SUB_ALL = 5000,
        LOG_SUB_SMART = 6000,
    }

    /// <summary>
    /// Confirmation state of a log.
    /// </summary>
    public enum CONFIRM_STATUS
    {
        CMS_WAIT = 1,
        CONFIRM = 2,
        DEVICE_CONFIRM = 3,
        STATUS_CONFIRMED = 4,
        CHANNEL_ANALYTICS_FALLDOWN_DETECTION = 100,
    }

    public enum CONFIRM_TIME_TYPE
    {
        UTC_TIME = 1,
    }

    /// <summary>
    /// Result code the server puts on a licence log for a duplicate login of the same user.
    /// </summary>
    public enum RG_EVENT_TYPE
    {
        EVENT_TYPE_LOG_USER_DUP_LOGIN = 2100,
    }

    /// <summary>
    /// Categories of debug log lines (first argument of LogManager.OutputDebugString).
    /// </summary>
    public enum LOG_LEVEL
    {
        DEBUG = 0,
        INFO = 1,
    }

    public enum LogType
    {
        LOG_TYPE_COMMON = 0,
    }

    public enum MASTER_LOG_TYPE
    {
        SYNC_LOG = 1,
    }
}
