// PLACEHOLDER owned by helper C: empty declarations so the whole tree compiles while it is written.
// The owner replaces each with the real type in its own file and deletes this file before it finishes.
namespace CommonLib
{
    public class CommUtil {  }
    public class Language {  }
    public class LicenseHandler {  }
    public class INI_VALUE {  }
    public class ConfigInfo {  }
}
namespace CommonLib.XMLManagerImpls
{
    public class XMLManager { }
}
