// PLACEHOLDER owned by helper B1: empty declarations so the whole tree compiles while it is written.
// The owner replaces each with the real type in its own file and deletes this file before it finishes.
namespace CommonLib
{
    public class BaseObj {  }
    public class BaseUnit {  }
    public class BaseChannel {  }
    public class BaseConfig {  }
    public class BaseEntity {  }
    public class Camera {  }
    public class CameraType {  }
    public class Sensor {  }
    public class Relay {  }
    public class Epos {  }
    public class MediaGateway {  }
    public class Vmg {  }
    public class Recorder {  }
    public class Site { public class Ordering { } }
    public class SiteTable { public class ChannelNode { } }
    public class UserGroup {  }
    public class DataCenter {  }
    public class HAServer {  }
    public class ExternalComponentServer {  }
    public class ZeroConfig {  }
    public class LiveVideoEntity {  }
    public class PlaybackVideoEntity {  }
    public class TalkEntity {  }
    public class AlarmOutCtrl {  }
    public class PresetGroupCtrl {  }
    public class PtzAuthority {  }
    public class MaskRect {  }
    public class ChangeMediagatewayInfo { public class DeviceInfo { } }
    public class RegisterToSM {  }
    public class SystemInfo {  }
    public class ordering {  }
}
namespace CommonLib.Control
{
    public class SiteTableInfo { public class OPERATION { } public class ChannelAssignInfo { } }
    public class PtzCtrl { public class ListItem { } }
    public class CameraMask {  }
    public class LogInInfo {  }
    public class SSLInformation {  }
    public class License {  }
}
namespace CommonLib.Channels
{
    public class User { public class ServerInfo { } }
    public class DecoderServer {  }
    public class DecoderMonitor {  }
    public class ManagementServer {  }
    public class ClientConfig {  }
    public class GISServerInfo {  }
    public class TransactionServer {  }
}
namespace CommonLib.SVM
{
    public class PointInfo {  }
}
