using System;
using System.Collections.Generic;

namespace CommonLib
{
    /// <summary>
    /// Assignment tree of one site table (the top site's, or a user group's): sites and the
    /// channels assigned to them. Uuid is the table's root (top site or user group), ParentUuid
    /// the management server. Nodes are kept by Uuid and linked to their parent node; a node
    /// whose parent is not (yet) in the table waits and is linked when the parent is added.
    /// </summary>
    public class SiteTable : BaseObj
    {
        public class ChannelNode
        {
            public Guid m_Uuid;
            public Guid m_LParentUuid;
            public CHANNEL_TYPE m_nChannelType;
            public int m_nOrder;
            public List<ChannelNode> m_lstChild = new List<ChannelNode>();
        }

        private readonly object m_lock = new object();
        private readonly Dictionary<Guid, ChannelNode> m_dicNode = new Dictionary<Guid, ChannelNode>();
        // Nodes whose parent node is not in the table, by the parent Uuid they wait for.
        private readonly Dictionary<Guid, List<ChannelNode>> m_dicWaiting = new Dictionary<Guid, List<ChannelNode>>();

        public SiteTable(Guid rootUuid, Guid mgmtUuid) : base(rootUuid, mgmtUuid)
        {
        }

        public void AddNode(BaseUnit unit)
        {
            if (unit == null)
            {
                return;
            }
            AddNode(unit.Uuid, unit.ParentUuid, 0, unit.ChannelType);
        }

        /// <summary>
        /// Adds the node, or moves it when it is already in the table.
        /// </summary>
        public void AddNode(Guid uuid, Guid parentUuid, int nOrder, CHANNEL_TYPE channelType)
        {
            lock (m_lock)
            {
                ChannelNode node;
                if (m_dicNode.TryGetValue(uuid, out node))
                {
                    Detach(node);
                }
                else
                {
                    node = new ChannelNode();
                    node.m_Uuid = uuid;
                    m_dicNode.Add(uuid, node);

                    List<ChannelNode> waiting;
                    if (m_dicWaiting.TryGetValue(uuid, out waiting))
                    {
                        m_dicWaiting.Remove(uuid);
                        node.m_lstChild.AddRange(waiting);
                    }
                }
                node.m_LParentUuid = parentUuid;
                node.m_nOrder = nOrder;
                node.m_nChannelType = channelType;
                Attach(node);
            }
        }

        public ChannelNode GetNode(Guid uuid)
        {
            lock (m_lock)
            {
                ChannelNode node;
                return m_dicNode.TryGetValue(uuid, out node) ? node : null;
            }
        }

        /// <summary>
        /// Removes the node and everything under it.
        /// </summary>
        public void DeleteNode(Guid uuid)
        {
            lock (m_lock)
            {
                ChannelNode node;
                if (!m_dicNode.TryGetValue(uuid, out node))
                {
                    return;
                }
                Detach(node);
                Remove(node);
            }
        }

        private void Remove(ChannelNode node)
        {
            m_dicNode.Remove(node.m_Uuid);
            foreach (ChannelNode child in node.m_lstChild)
            {
                if (m_dicNode.ContainsKey(child.m_Uuid))
                {
                    Remove(child);
                }
            }
            node.m_lstChild.Clear();
        }

        private void Attach(ChannelNode node)
        {
            ChannelNode parent;
            if (m_dicNode.TryGetValue(node.m_LParentUuid, out parent) && parent != node)
            {
                parent.m_lstChild.Add(node);
                return;
            }
            List<ChannelNode> waiting;
            if (!m_dicWaiting.TryGetValue(node.m_LParentUuid, out waiting))
            {
                waiting = new List<ChannelNode>();
                m_dicWaiting.Add(node.m_LParentUuid, waiting);
            }
            waiting.Add(node);
        }

        private void Detach(ChannelNode node)
        {
            ChannelNode parent;
            if (m_dicNode.TryGetValue(node.m_LParentUuid, out parent))
            {
                parent.m_lstChild.Remove(node);
                return;
            }
            List<ChannelNode> waiting;
            if (m_dicWaiting.TryGetValue(node.m_LParentUuid, out waiting))
            {
                waiting.Remove(node);
                if (waiting.Count == 0)
                {
                    m_dicWaiting.Remove(node.m_LParentUuid);
                }
            }
        }
    }
}
