/*
 * Unit classes that a DataCenter holds by Uuid and that are linked through ParentUuid. Most of
 * them set their ChannelType in both constructors: the parameterless one assigns it, and the other
 * passes it to the base constructor. Type-based searches such as DataCenter.FindParentChannel
 * therefore match a unit however it was built. Site keeps device display order as Guids, while the
 * broker's ordering entry carries the same data as strings.
 */
using System;
using System.Collections.Generic;

namespace CommonLib
{
    public class Recorder : BaseUnit
    {
        public RECORDER_TYPE RecorderType;
        public bool Extension;

        /// <summary>
        /// This sets the same type the three-argument constructor passes, so a Recorder made either
        /// way has ChannelType RECORD_SERVER.
        /// </summary>
        public Recorder()
        {
            ChannelType = CHANNEL_TYPE.RECORD_SERVER;
        }

        public Recorder(Guid uuid, Guid parentUuid, RECORDER_TYPE recorderType) : base(uuid, parentUuid, CHANNEL_TYPE.RECORD_SERVER)
        {
            RecorderType = recorderType;
        }
    }

    public class MediaGateway : BaseUnit
    {
        public NetworkInfo NetInfo = new NetworkInfo();

        public MediaGateway()
        {
            ChannelType = CHANNEL_TYPE.MEDIA_GATEWAY;
        }

        public MediaGateway(Guid uuid, Guid parentUuid) : base(uuid, parentUuid, CHANNEL_TYPE.MEDIA_GATEWAY)
        {
        }
    }

    /// <summary>
    /// A video management gateway device that logs in to the server on its own.
    /// </summary>
    public class Vmg : BaseUnit
    {
        public Guid m_UserGroupUuid;

        public Vmg()
        {
        }

        /// <summary>
        /// Neither constructor of this class assigns a ChannelType itself.
        /// </summary>
        public Vmg(Guid uuid, Guid parentUuid) : base(uuid, parentUuid)
        {
        }
    }

    public class HAServer : BaseUnit
    {
        public HAServer()
        {
            ChannelType = CHANNEL_TYPE.HA_SERVER;
        }

        public HAServer(Guid uuid, Guid parentUuid) : base(uuid, parentUuid, CHANNEL_TYPE.HA_SERVER)
        {
        }
    }

    public class ExternalComponentServer : BaseUnit
    {
        public Guid SystemUuid;

        public ExternalComponentServer()
        {
            ChannelType = CHANNEL_TYPE.EXTERNAL_COMPONENT;
        }

        public ExternalComponentServer(Guid uuid, Guid parentUuid) : base(uuid, parentUuid, CHANNEL_TYPE.EXTERNAL_COMPONENT)
        {
        }
    }

    public class Site : BaseUnit
    {
        /// <summary>
        /// Display position of one device within the site.
        /// </summary>
        public class Ordering
        {
            public Guid m_nDeviceID;
            public uint m_nOrderingNumber;
        }

        /// <summary>
        /// Each entry pairs a device Guid with its position in the site.
        /// </summary>
        public List<Ordering> m_lstOrdering = new List<Ordering>();

        public Site()
        {
        }

        public Site(Guid uuid, Guid parentUuid) : base(uuid, parentUuid)
        {
        }
    }

    /// <summary>
    /// One ordering entry as the server's broker sends it (JSON names kept).
    /// </summary>
    public class ordering
    {
        /// <summary>
        /// These ids are strings, so filling Site.Ordering from them requires parsing them into
        /// Guids.
        /// </summary>
        public string site_id;
        public string component_id;
        public int ordering_num;
    }
}
