using System;
using System.Collections.Generic;
using System.Drawing;

namespace CommonLib.Control
{
    /// <summary>
    /// A change of a site or user-group assignment table: which channel nodes are added,
    /// removed or moved under ParentNodeGuid of the table Uuid.
    /// </summary>
    public class SiteTableInfo : BaseObj
    {
        public enum OPERATION
        {
            ADD,
            DEL,
            CHANGE,
            INSERT,
            UPDATE,
        }

        public class ChannelAssignInfo
        {
            public Guid ChannelNodeGuid;
            public CHANNEL_TYPE ChannelType;
        }

        public OPERATION Operation;
        public Guid ParentNodeGuid;
        public List<ChannelAssignInfo> ChannelNodeList = new List<ChannelAssignInfo>();
    }

    /// <summary>
    /// A PTZ request for the camera Uuid; m_lstItem carries the camera's presets.
    /// </summary>
    public class PtzCtrl : BaseObj
    {
        public class ListItem
        {
            public int m_nIndex;
            public string m_strName = "";
        }

        public PTZ_COMMAND m_nCommand;
        public PTZ_ACTION m_nAction;
        public List<ListItem> m_lstItem = new List<ListItem>();
    }

    /// <summary>
    /// The privacy masks of the camera Uuid on the recorder ParentUuid.
    /// </summary>
    public class CameraMask : BaseObj
    {
        public List<MaskRect> m_ltMask = new List<MaskRect>();
    }

    public class LogInInfo : BaseObj
    {
        public string m_strAddress = "";
        public uint m_nPort;
        public string m_strID = "";
        public string m_strPassword = "";
        public uint m_IsSaveID;
        public uint m_IsAutoLogIn;
        public uint m_IsLocalAccess;
        public bool m_bMulticast;
        public uint m_nLockTime;
        public int m_nSMSelectedType;
        public uint m_nLicenseFeatureID;
    }

    /// <summary>
    /// The server's SSL option (0 = off) and its certificate.
    /// </summary>
    public class SSLInformation : BaseObj
    {
        public uint m_nOption;
        public string m_strCertificationName = "";
        public string m_strExpireDate = "";
    }

    public class License : BaseObj
    {
    }
}

namespace CommonLib
{
    /// <summary>
    /// Switches the alarm output Uuid on (m_nStatus != 0) or off.
    /// </summary>
    public class AlarmOutCtrl : BaseObj
    {
        public uint m_nStatus;
    }

    public class PresetGroupCtrl : BaseObj
    {
        public Guid m_CamUuid;
    }

    /// <summary>
    /// Request or release of PTZ control of the camera Uuid, with the server's answer.
    /// </summary>
    public class PtzAuthority : BaseObj
    {
        public RES_CODE m_resCode;
    }

    /// <summary>
    /// One mask: four corner points in the coordinates of a picture of size sizeOrg.
    /// </summary>
    public class MaskRect
    {
        public List<Point> m_lstPoints = new List<Point>();
        public Size sizeOrg;
    }

    /// <summary>
    /// Moves the devices in ltDevice to the media gateway m_NewMediagatewayUuid.
    /// </summary>
    public class ChangeMediagatewayInfo : BaseObj
    {
        public class DeviceInfo
        {
            public Guid m_DeviceUuid;
            public Guid m_OldMediagatewayUuid;
        }

        public Guid m_NewMediagatewayUuid;
        public List<DeviceInfo> ltDevice = new List<DeviceInfo>();
    }

    /// <summary>
    /// Registration of a decoder device (this machine) to the management server.
    /// </summary>
    public class RegisterToSM : BaseObj
    {
        public string m_strName = "";
        public string m_strDescription = "";
        public string m_strIPAddr = "";
        public uint m_nPort;
        public string m_strSMIPAddr = "";
        public uint m_nSMPort;
        public Guid m_UserGroupUuid;
    }

    /// <summary>
    /// Local system settings kept in the local XML file.
    /// </summary>
    public class SystemInfo : BaseObj
    {
    }

    public class ZeroConfig : BaseObj
    {
        public string m_strSessionID = "";
    }
}

namespace CommonLib.SVM
{
    /// <summary>
    /// Opaque marker the video-wall client sends with a request and gets back with the reply.
    /// </summary>
    public class PointInfo : BaseObj
    {
    }
}
