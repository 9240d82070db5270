namespace CommonLib
{
    /// <summary>
    /// Identity of this module in its log lines.
    /// </summary>
    public static class ConfigInfo
    {
        public const int MYID = (int)MAN_TYPE.DATAMAN;
    }
}
