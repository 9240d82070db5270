// PLACEHOLDER owned by helper E: empty declarations so the whole tree compiles while it is written.
// The owner replaces each with the real type in its own file and deletes this file before it finishes.
namespace WebServiceStubDll
{
    public class AssignStubModel {  }
    public class ChannelListStubModel {  }
    public class ChannelMappingStubModel {  }
    public class ChannelStubModel {  }
    public class ComponentListStubModel {  }
    public class ComponentStatusStubModel {  }
    public class ComponentStubModel {  }
    public class DDNSStubModel {  }
    public class DeviceListStubModel {  }
    public class DeviceStubModel {  }
    public class EntityStubModel {  }
    public class EventTypeListStubModel {  }
    public class GisServerStubModel {  }
    public class LicenseListStubModel {  }
    public class MediaGatewayMappingStubModel {  }
    public class RecordScheduleListStubModel {  }
    public class RegisterResStubModel {  }
    public class ResultStubModel {  }
    public class SequenceListStubModel {  }
    public class SequenceStubModel {  }
    public class SpotListStubModel {  }
    public class SpotStubModel {  }
    public class TsmResponseStubModel {  }
    public class TypeConfigStubModel {  }
    public class WallLayoutListStubModel {  }
    public class WallLayoutStubModel {  }
}
