namespace LogLib
{
    /// <summary>
    /// What a log line is about; shown in each line LogManager writes.
    /// </summary>
    public enum SUB_LOG_TYPE
    {
        INFO = 0,
        OUTPUT,
        ERROR,
        EXCEPTION,
        COMM,
        FILE,
        ADAPTOR_LOG,
        SYNC_LOG_TYPE,
        LOG_TYPE_CMD,
        LOG_TYPE_ERROR,
        LOG_TYPE_NETWORK,
        LOG_TYPE_CONFIGURATION,
    }

    public enum LOG_CATEGORY
    {
        LOG_MECH = 0,
    }

    public static class Log_Const
    {
        public const int LOG_INFORMATION = 0;
    }
}
