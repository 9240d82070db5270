using System;
using System.Collections.Generic;

namespace CommonLib.Channels
{
    /// <summary>
    /// The management server the client is logged in to. Its ChannelType is SERVER, which is
    /// what DataCenter.FindParentChannel looks for when it resolves the server of a unit.
    /// </summary>
    public class ManagementServer : BaseUnit
    {
        public NetworkInfo NetInfo = new NetworkInfo();
        public string m_strCertFileName = "";

        public ManagementServer()
        {
            ChannelType = CHANNEL_TYPE.SERVER;
        }

        public ManagementServer(Guid uuid, Guid parentUuid) : base(uuid, parentUuid, CHANNEL_TYPE.SERVER)
        {
        }
    }

    public class TransactionServer : BaseUnit
    {
        public TransactionServer()
        {
            ChannelType = CHANNEL_TYPE.TRANSACTION_SERVER;
        }

        public TransactionServer(Guid uuid, Guid parentUuid) : base(uuid, parentUuid, CHANNEL_TYPE.TRANSACTION_SERVER)
        {
        }
    }

    /// <summary>
    /// A decoder (video wall) server with its monitors.
    /// </summary>
    public class DecoderServer : BaseUnit
    {
        public Guid m_UserGroupUuid;
        public List<DecoderMonitor> m_lstDecoderMonitor = new List<DecoderMonitor>();

        public DecoderServer()
        {
            ChannelType = CHANNEL_TYPE.DECODERSERVER;
        }

        public DecoderServer(Guid uuid, Guid parentUuid) : base(uuid, parentUuid, CHANNEL_TYPE.DECODERSERVER)
        {
        }
    }

    public class DecoderMonitor : BaseChannel
    {
        public DecoderMonitor()
        {
        }

        public DecoderMonitor(Guid uuid, Guid parentUuid, CHANNEL_TYPE channelType) : base(uuid, parentUuid, channelType)
        {
        }
    }

    /// <summary>
    /// Client settings held by the management server (DataCenter key DEF_VALUE.DEFAULT_CLIENTCONFIG_GUID).
    /// </summary>
    public class ClientConfig : BaseConfig
    {
        public ClientConfig()
        {
        }

        public ClientConfig(Guid uuid, Guid parentUuid) : base(uuid, parentUuid)
        {
        }
    }

    /// <summary>
    /// GIS server settings (DataCenter key DEF_VALUE.DEFAULT_GISSERVER_GUID).
    /// </summary>
    public class GISServerInfo : BaseConfig
    {
        public GISServerInfo()
        {
        }

        public GISServerInfo(Guid uuid, Guid parentUuid) : base(uuid, parentUuid)
        {
        }
    }
}
