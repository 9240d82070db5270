using System;
using System.Collections.Generic;

namespace CommonLib.Channels
{
    /// <summary>
    /// A screen layout. Map, CAI, object search, fisheye and similar screen modes carry map data
    /// (m_lstMap), filled by the web service.
    /// </summary>
    public class Layout : BaseConfig
    {
        /// <summary>
        /// Map data of a layout.
        /// </summary>
        public class Map
        {
            public Map Copy()
            {
                return (Map)MemberwiseClone();
            }
        }

        public uint m_nLayoutType;
        public SCREEN_MODE m_nScreenMode;
        /// <summary>The user group that owns the layout.</summary>
        public Guid m_nOwnerShip;
        public List<Map> m_lstMap = new List<Map>();

        public Layout Copy()
        {
            Layout copy = (Layout)MemberwiseClone();
            copy.m_lstMap = new List<Map>();
            foreach (Map map in m_lstMap)
            {
                copy.m_lstMap.Add(map.Copy());
            }
            return copy;
        }
    }
}

namespace CommonLib
{
    /// <summary>
    /// The layouts assigned to one user group (Uuid) under a management server (ParentUuid):
    /// each node is a layout and the node it hangs under.
    /// </summary>
    public class LayoutTable : BaseObj
    {
        public class LayoutNode
        {
            public Guid m_Uuid;
            public Guid m_ParentUuid;
            public SCREEN_MODE m_nScreenMode;
        }

        public Dictionary<Guid, LayoutNode> m_dicNode = new Dictionary<Guid, LayoutNode>();

        public LayoutTable(Guid userGroupUuid, Guid mgmtUuid)
        {
            Uuid = userGroupUuid;
            ParentUuid = mgmtUuid;
        }

        /// <summary>
        /// Adds a node, or replaces the node with the same Guid.
        /// </summary>
        public void AddNode(Guid nodeUuid, Guid parentUuid, SCREEN_MODE nScreenMode)
        {
            LayoutNode node = new LayoutNode();
            node.m_Uuid = nodeUuid;
            node.m_ParentUuid = parentUuid;
            node.m_nScreenMode = nScreenMode;
            m_dicNode[nodeUuid] = node;
        }
    }

    /// <summary>
    /// A change to a user group's (Uuid) layout assignment: nodes added or removed.
    /// </summary>
    public class LayoutTableInfo : BaseObj
    {
        public enum OPERATION
        {
            ADD,
            DEL,
        }

        public class LayoutAssignInfo
        {
            public Guid NodeGuid;
            public Guid ParentNodeGuid;
        }

        public OPERATION Operation;
        public List<LayoutAssignInfo> LayoutAssignList = new List<LayoutAssignInfo>();
    }
}
