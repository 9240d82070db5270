using System;

namespace DllDataMan
{
    /// <summary>
    /// Parameters a and b are passed through unnamed; nErrorCode carries the call's outcome.
    /// </summary>
    public delegate void Dele_WebServCallBack(int a, UInt32 b, int nErrorCode);
}
