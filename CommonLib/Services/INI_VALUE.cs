namespace CommonLib
{
    /// <summary>
    /// Client settings that DataMan reads.
    /// </summary>
    public static class INI_VALUE
    {
        /// <summary>
        /// Extra licence capabilities (REGISTER_MORE_MG, REGISTER_MORE_FREE_NIW) that DataMan adds to
        /// the server's licence when set. They are licence grants, so they stay off: only the
        /// server's licence grants a capability.
        /// </summary>
        public static readonly bool CONFIG_REGISTER_MORE_MG = false;
        public static readonly bool CONFIG_REGISTER_MORE_FREE_NIW = false;

        /// <summary>
        /// How long, in ms, the client keeps trying to recover its session while heartbeats fail
        /// (DataMan turns it into a count of 5 s heartbeats, clamped to 5..24). 0 means no session
        /// recovery and the default count. Read from the registry value COMMON\RecoverSessionTime.
        /// </summary>
        public static int RECOVER_SESSION_TIME
        {
            get { return CommUtil.GetRegIntValueEx(CommUtil.REG_COMMON, "RecoverSessionTime"); }
        }
    }
}
