using System;

namespace CommonLib
{
    /// <summary>
    /// The state of a federation link, as the server reports it (a number).
    /// </summary>
    public enum FederationStatus : uint
    {
    }

    /// <summary>
    /// A federated site: another system this one is linked to. The entry with no parent is the
    /// local system.
    /// </summary>
    public class FederationSiteInfo : BaseObj
    {
        public string m_strServerIP = "";
        public uint m_nPortNum;
        public Guid m_MgmtUuid;
        public FederationStatus m_fedStatus;
    }

    /// <summary>
    /// A request from another system to federate with this one.
    /// </summary>
    public class FederationSiteRequestInfo : BaseObj
    {
    }

    /// <summary>
    /// The events a federated site passes on.
    /// </summary>
    public class FederationEventInfo : BaseObj
    {
    }
}
