namespace CommonLib
{
    /// <summary>
    /// The licence in force for this session. DataMan sets it from what the server answers at login
    /// (SetLicense); until then, and whenever the server grants nothing, no capability is active.
    /// CheckActivation answers true only for capabilities the set licence grants.
    /// </summary>
    public static class LicenseHandler
    {
        private static readonly object s_lock = new object();
        private static LICENSE_FEATURE_ID s_nFeatureID = 0;
        private static LICENSE_CAP s_nCapability = 0;

        public static void SetLicense(LICENSE_FEATURE_ID nFeatureID, LICENSE_CAP nCapability)
        {
            lock (s_lock)
            {
                s_nFeatureID = nFeatureID;
                s_nCapability = nCapability;
            }
        }

        /// <summary>
        /// True when every bit of nCap is granted by the licence set last. A zero nCap names no
        /// capability and is never active.
        /// </summary>
        public static bool CheckActivation(LICENSE_CAP nCap)
        {
            lock (s_lock)
            {
                long lCap = System.Convert.ToInt64(nCap);
                long lGranted = System.Convert.ToInt64(s_nCapability);
                return lCap != 0 && (lGranted & lCap) == lCap;
            }
        }
    }
}
