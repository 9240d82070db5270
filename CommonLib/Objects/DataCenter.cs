using System;
using System.Collections.Generic;

namespace CommonLib
{
    /// <summary>
    /// Holds the objects a login loads: units (servers, sites, devices, channels) by Uuid,
    /// configuration objects (users, user groups, client and GIS config, layouts) by Uuid, and
    /// the site tables by their root Uuid. DataMan only reads it; its owner fills it with
    /// AddObjects, giving it the list the full load (CMD_GET_OBJECT / SUB_DATA_ALL_MGR) returns.
    /// </summary>
    public class DataCenter
    {
        private static readonly object s_lockInstance = new object();
        private static DataCenter s_Instance;

        private readonly object m_lock = new object();
        private readonly Dictionary<Guid, BaseUnit> m_dicUnit = new Dictionary<Guid, BaseUnit>();
        private readonly Dictionary<Guid, BaseConfig> m_dicConfig = new Dictionary<Guid, BaseConfig>();
        private readonly Dictionary<Guid, SiteTable> m_dicSiteTable = new Dictionary<Guid, SiteTable>();
        private readonly List<SiteTable> m_lstSiteTable = new List<SiteTable>();

        public static DataCenter GetInstance()
        {
            lock (s_lockInstance)
            {
                if (s_Instance == null)
                {
                    s_Instance = new DataCenter();
                }
                return s_Instance;
            }
        }

        /// <summary>
        /// Stores the loaded objects. An object whose Uuid is already held replaces the held one;
        /// null entries and objects that are neither unit, config nor site table are skipped.
        /// </summary>
        public void AddObjects(List<BaseObj> lstObj)
        {
            if (lstObj == null)
            {
                return;
            }
            lock (m_lock)
            {
                foreach (BaseObj obj in lstObj)
                {
                    if (obj is BaseUnit)
                    {
                        m_dicUnit[obj.Uuid] = (BaseUnit)obj;
                    }
                    else if (obj is BaseConfig)
                    {
                        m_dicConfig[obj.Uuid] = (BaseConfig)obj;
                    }
                    else if (obj is SiteTable)
                    {
                        SiteTable old;
                        if (m_dicSiteTable.TryGetValue(obj.Uuid, out old))
                        {
                            m_lstSiteTable.Remove(old);
                        }
                        m_dicSiteTable[obj.Uuid] = (SiteTable)obj;
                        m_lstSiteTable.Add((SiteTable)obj);
                    }
                }
            }
        }

        public BaseUnit GetChannel(Guid uuid)
        {
            lock (m_lock)
            {
                BaseUnit unit;
                return m_dicUnit.TryGetValue(uuid, out unit) ? unit : null;
            }
        }

        public BaseConfig GetConfig(Guid uuid)
        {
            lock (m_lock)
            {
                BaseConfig config;
                return m_dicConfig.TryGetValue(uuid, out config) ? config : null;
            }
        }

        /// <summary>
        /// ParentUuid of the unit, or Guid.Empty when the unit is not held.
        /// </summary>
        public Guid GetParentUuid(Guid uuid)
        {
            BaseUnit unit = GetChannel(uuid);
            return unit != null ? unit.ParentUuid : Guid.Empty;
        }

        /// <summary>
        /// The unit the given unit hangs under, or null.
        /// </summary>
        public BaseUnit GetParentChannel(Guid uuid)
        {
            lock (m_lock)
            {
                BaseUnit unit;
                if (!m_dicUnit.TryGetValue(uuid, out unit))
                {
                    return null;
                }
                BaseUnit parent;
                return m_dicUnit.TryGetValue(unit.ParentUuid, out parent) ? parent : null;
            }
        }

        /// <summary>
        /// The nearest unit of the given type above the given unit, following the parent links;
        /// null when there is none.
        /// </summary>
        public BaseUnit FindParentChannel(Guid uuid, CHANNEL_TYPE channelType)
        {
            lock (m_lock)
            {
                HashSet<Guid> visited = new HashSet<Guid>();
                BaseUnit unit;
                if (!m_dicUnit.TryGetValue(uuid, out unit))
                {
                    return null;
                }
                visited.Add(uuid);
                BaseUnit parent;
                while (m_dicUnit.TryGetValue(unit.ParentUuid, out parent) && visited.Add(parent.Uuid))
                {
                    if (parent.ChannelType == channelType)
                    {
                        return parent;
                    }
                    unit = parent;
                }
                return null;
            }
        }

        /// <summary>
        /// Appends every unit whose ParentUuid is the given Uuid to lstUnit.
        /// </summary>
        public void GetSubChannels(Guid parentUuid, ref List<BaseUnit> lstUnit)
        {
            if (lstUnit == null)
            {
                lstUnit = new List<BaseUnit>();
            }
            lock (m_lock)
            {
                foreach (BaseUnit unit in m_dicUnit.Values)
                {
                    if (unit.ParentUuid == parentUuid && unit.Uuid != parentUuid)
                    {
                        lstUnit.Add(unit);
                    }
                }
            }
        }

        /// <summary>
        /// The site table whose root is the given Uuid (the top site, or a user group), or null.
        /// </summary>
        public SiteTable GetSiteTable(Guid uuid)
        {
            lock (m_lock)
            {
                SiteTable table;
                return m_dicSiteTable.TryGetValue(uuid, out table) ? table : null;
            }
        }

        public IList<SiteTable> GetAllSiteTable()
        {
            lock (m_lock)
            {
                return new List<SiteTable>(m_lstSiteTable);
            }
        }
    }
}
