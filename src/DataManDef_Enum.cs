namespace DllDataMan
{
    /// <summary>
    /// 브로드캐스트 타입
    /// 최근 설정 변경 사항을 전달하는 브로드캐스트를 어디에 보내는지 알기 위해 사용됨
    /// </summary>
    public enum JH_BROADCAST_TYPE
    {
        /// <summary>
        /// Starts at 1, so 0 is never a valid broadcast type; shutdown follows as 2.
        /// </summary>
        JH_MGMT_SERVER_RESTART = 1,
        JH_MGMT_SERVER_SHUTDOWN,
    };

    /// <summary>
    /// 데이터베이스에 적용된 변경 사항에 대한 상세 내역을 전달하는 브로드캐스트에 넣는 정보
    /// </summary>
    public enum JH_CMS_DB_UPDATE_OPERATION_TYPE
    {
        //! created database
        JH_CMS_DB_CREATE = 0x00000001,
        //! updated database
        JH_CMS_DB_UPDATE = 0x00000002,
        //! deleted database
        JH_CMS_DB_DELETE = 0x00000004,
        //! initialized database
        JH_CMS_DB_INITIALIZE = 0x00000008,
        //! imported configuration
        JH_CMS_DB_IMPORT = 0x00000010,
        //! deleted federated site
        JH_CMS_FEDERATED_SITE_DELETE = 0x00003200,
        //! SSL Config
        JH_CMS_DB_SSL_CONFIG_CHANGE = 0x00005B26,
    };

    /// <summary>
    /// NONE is 0, the default for an unset field; later members number from 1 in declared order.
    /// </summary>
    public enum SERVICE_TYPE
    {
        NONE,
        CONSOLE,
        SCHEDULE,
        SETUP,
        CONFIG_MAN,
        ONETIME_SCHEDULE_BACKUP,
        CLIENT_SDK
    };
}
