using System;
using System.Collections.Generic;

namespace CommonLib
{
    /// <summary>
    /// Root of every domain object the managers pass around in RequestObj/EventObj.m_lstData.
    /// </summary>
    public class BaseObj
    {
        public Guid Uuid;
        public Guid ParentUuid;
        public string Name = "";

        public BaseObj()
        {
        }

        public BaseObj(Guid uuid, Guid parentUuid)
        {
            Uuid = uuid;
            ParentUuid = parentUuid;
        }
    }

    /// <summary>
    /// A node of the device tree (server, site, recorder, channel ...). The DataCenter keeps
    /// these by Uuid and links them through ParentUuid.
    /// </summary>
    public class BaseUnit : BaseObj
    {
        public CHANNEL_TYPE ChannelType;
        public ENTITY_STATUS Status;
        public string Description = "";

        public BaseUnit()
        {
        }

        public BaseUnit(Guid uuid, Guid parentUuid) : base(uuid, parentUuid)
        {
        }

        public BaseUnit(Guid uuid, Guid parentUuid, CHANNEL_TYPE channelType) : base(uuid, parentUuid)
        {
            ChannelType = channelType;
        }
    }

    /// <summary>
    /// A channel of a device (camera, sensor, relay, POS, decoder monitor).
    /// </summary>
    public class BaseChannel : BaseUnit
    {
        public DEF_CAP Capability;

        public BaseChannel()
        {
        }

        public BaseChannel(Guid uuid, Guid parentUuid, CHANNEL_TYPE channelType) : base(uuid, parentUuid, channelType)
        {
        }
    }

    /// <summary>
    /// A configuration object (user, user group, client config, GIS server, layout ...).
    /// </summary>
    public class BaseConfig : BaseObj
    {
        public BaseConfig()
        {
        }

        public BaseConfig(Guid uuid, Guid parentUuid) : base(uuid, parentUuid)
        {
        }
    }

    /// <summary>
    /// A service a channel offers (live video, playback, talk).
    /// </summary>
    public class BaseEntity : BaseObj
    {
        public BaseEntity()
        {
        }

        public BaseEntity(Guid uuid, Guid parentUuid) : base(uuid, parentUuid)
        {
        }
    }

    /// <summary>
    /// Network settings of a server: SSL, DDNS and its addresses and ports by address kind.
    /// </summary>
    public class NetworkInfo
    {
        public bool m_bUseSSL;
        public bool m_bUseDdns;
        public string m_strDdnsID = "";
        public Dictionary<ADDRESS_TYPE, string> m_lstAddress = new Dictionary<ADDRESS_TYPE, string>();
        public Dictionary<ADDRESS_TYPE, uint> m_lstPort = new Dictionary<ADDRESS_TYPE, uint>();

        public NetworkInfo Copy()
        {
            NetworkInfo info = (NetworkInfo)MemberwiseClone();
            info.m_lstAddress = new Dictionary<ADDRESS_TYPE, string>(m_lstAddress);
            info.m_lstPort = new Dictionary<ADDRESS_TYPE, uint>(m_lstPort);
            return info;
        }
    }
}
