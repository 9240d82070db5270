/*
 * Defines channel classes that fix their CHANNEL_TYPE (camera 9, sensor 10, relay 11, POS 13),
 * plus empty entity classes for live video, playback and talk. Each channel's Guid-pair
 * constructor passes its type to BaseUnit, while the parameterless one sets it in its body.
 */
using System;

namespace CommonLib
{
    public class Camera : BaseChannel
    {
        /// <summary>
        /// Stays 0 unless set; PANO_CAMERA is 1.
        /// </summary>
        public CHANNEL_SUB_TYPE ChannelSubType;

        /// <summary>
        /// BaseUnit's parameterless constructor sets no type, so without this line ChannelType
        /// would stay 0, CHANNEL_RECORDER.
        /// </summary>
        public Camera()
        {
            ChannelType = CHANNEL_TYPE.CAMERA;
        }

        public Camera(Guid uuid, Guid parentUuid) : base(uuid, parentUuid, CHANNEL_TYPE.CAMERA)
        {
        }
    }

    public class Sensor : BaseChannel
    {
        public Sensor()
        {
            ChannelType = CHANNEL_TYPE.SENSOR;
        }

        public Sensor(Guid uuid, Guid parentUuid) : base(uuid, parentUuid, CHANNEL_TYPE.SENSOR)
        {
        }
    }

    public class Relay : BaseChannel
    {
        public Relay()
        {
            ChannelType = CHANNEL_TYPE.RELAY;
        }

        public Relay(Guid uuid, Guid parentUuid) : base(uuid, parentUuid, CHANNEL_TYPE.RELAY)
        {
        }
    }

    public class Epos : BaseChannel
    {
        public Epos()
        {
            ChannelType = CHANNEL_TYPE.EPOS;
        }

        public Epos(Guid uuid, Guid parentUuid) : base(uuid, parentUuid, CHANNEL_TYPE.EPOS)
        {
        }
    }

    /// <summary>
    /// The camera type list the server knows (CMD_GET_OBJECT reply).
    /// </summary>
    public class CameraType : BaseObj
    {
    }

    public class LiveVideoEntity : BaseEntity
    {
    }

    public class PlaybackVideoEntity : BaseEntity
    {
    }

    public class TalkEntity : BaseEntity
    {
    }
}
