using System;
using System.Collections.Generic;

namespace CommonLib.Channels
{
    /// <summary>
    /// A video wall (a component under a decoder server) and its monitors.
    /// </summary>
    public class VideoWall : BaseObj
    {
        public List<WallMonitor> m_lstWallMonitor = new List<WallMonitor>();
    }

    /// <summary>
    /// A spot (a cell showing a channel) of a video wall layout.
    /// </summary>
    public class WallSpot : BaseObj
    {
    }

    /// <summary>
    /// A spot of a tile layout.
    /// </summary>
    public class TileSpot : BaseObj
    {
    }

    /// <summary>
    /// A sequence (layouts shown in turn) of a monitor.
    /// </summary>
    public class MonitorSequence : BaseObj
    {
    }
}

namespace CommonLib
{
    /// <summary>
    /// A monitor of a video wall (ParentUuid is the wall).
    /// </summary>
    public class WallMonitor : BaseObj
    {
    }

    /// <summary>
    /// A layout of a video wall.
    /// </summary>
    public class WallLayout : BaseObj
    {
    }

    /// <summary>
    /// A sequence (layouts shown in turn) of a video wall.
    /// </summary>
    public class WallSequence : BaseObj
    {
    }

    /// <summary>
    /// A spot (a cell showing a channel) of a monitor.
    /// </summary>
    public class MonitorSpot : BaseObj
    {
    }
}
