using System;

namespace DllDataMan
{
    /// <summary>
    /// nFuncNo (0 export, 1 import) and nProgress are passed through; nErrorCode carries the call's outcome.
    /// </summary>
    public delegate void Dele_WebServCallBack(int nFuncNo, UInt32 nProgress, int nErrorCode);
}
