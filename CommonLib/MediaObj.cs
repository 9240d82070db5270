using System;
using System.Collections.Generic;

namespace CommonLib
{
    /// <summary>
    /// Media a manager passes to its system sink (DataMan.OnMedia).
    /// </summary>
    public class MediaObj
    {
    }
}
