// PLACEHOLDER owned by helper B2: empty declarations so the whole tree compiles while it is written.
// The owner replaces each with the real type in its own file and deletes this file before it finishes.
namespace CommonLib
{
    public class Announcement {  }
    public class AnnouncementGroup {  }
    public class AnnouncementObject {  }
    public class AnnouncementQuery {  }
    public class CfgExport {  }
    public class CfgImport {  }
    public class DdnsTest {  }
    public class Email {  }
    public class EventActionInfo {  }
    public class EventTable {  }
    public class FederationEventInfo {  }
    public class FederationSiteInfo {  }
    public class FederationSiteRequestInfo {  }
    public class FederationStatus {  }
    public class FileManageCtrl {  }
    public class HealthcheckInfo {  }
    public class LayoutTable {  }
    public class LayoutTableInfo { public class LayoutAssignInfo { } }
    public class LogQuery {  }
    public class MappingListUpdateList {  }
    public class MonitorSpot {  }
    public class PanoramaMapInfo {  }
    public class PasswordChangeInfo {  }
    public class RecordSchedule {  }
    public class StwChildFederationAssignUpdateMsg {  }
    public class StwDBUpdateMsg {  }
    public class STW_CMS_DB_UPDATE {  }
    public class WallLayout {  }
    public class WallMonitor {  }
    public class WallSequence {  }
}
namespace CommonLib.Control
{
    public class AnnouncementInfo {  }
    public class ConfirmType {  }
    public class EventInfo {  }
    public class Log {  }
    public class PanoramaAssignInfo { public class PanoramaAssignCamInfo { } }
}
namespace CommonLib.Channels
{
    public class EventActionTable {  }
    public class Layout { public class Map { } }
    public class MonitorSequence {  }
    public class ScheduleInfo { public class DailySchedule { } }
    public class TileSpot {  }
    public class VideoWall {  }
    public class WallSpot {  }
}
