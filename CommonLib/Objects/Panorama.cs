using System;
using System.Collections.Generic;

namespace CommonLib.Control
{
    /// <summary>
    /// The box cameras assigned to a panorama camera (Uuid, ParentUuid).
    /// </summary>
    public class PanoramaAssignInfo : BaseObj
    {
        public class PanoramaAssignCamInfo
        {
            public Guid m_BoxCamUuid;
            public Guid m_BoxCamParentUuid;
        }

        public List<PanoramaAssignCamInfo> m_lstPanoramaAssignCamInfo = new List<PanoramaAssignCamInfo>();
    }
}

namespace CommonLib
{
    /// <summary>
    /// The map file of a panorama camera (Uuid): where it is stored locally and whether the
    /// server had one.
    /// </summary>
    public class PanoramaMapInfo : BaseObj
    {
        public string m_strMapFilePath = "";
        public bool m_bIsValid;
    }
}
