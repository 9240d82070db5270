namespace CommonLib.IManager
{
    /// <summary>
    /// Runs a request through a manager (DataMan hands its RequestEx to LoginFunc as one).
    /// </summary>
    public delegate int DeleRequestEx(ref RequestObj ReqObj);
}
