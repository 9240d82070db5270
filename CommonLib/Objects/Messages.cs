using System;
using System.Collections.Generic;

namespace CommonLib
{
    /// <summary>
    /// Broker message: a record of the server's database changed (DataMan.NotifySMDBUpdate,
    /// NotifyUpdateChannels, NotifyUpdateEntities). Ids are Guid strings, except for event types
    /// where uid is the numeric type.
    /// </summary>
    public class STW_CMS_DB_UPDATE
    {
        public int operation;
        public int uid_type;
        public string uid;
        public string parent_uid;
        public string request_uid;
        public string[] units;
    }

    /// <summary>
    /// Broker message: an assignment (mapping) table changed (DataMan.NotifyAssignUpdate).
    /// The parent lists are read by the same index as the channel lists.
    /// </summary>
    public class StwDBUpdateMsg
    {
        public int m_nType;
        public int m_nOperation;
        public string m_nRequestUid;
        public List<string> m_lstChannelUIDList = new List<string>();
        public List<string> m_lstParentUIDList = new List<string>();
        public List<string> m_lstExternalChannelUIDList = new List<string>();
        public List<string> m_lstExternalParentUIDList = new List<string>();
    }

    /// <summary>
    /// Broker message: the assignment of a child federation changed
    /// (DataMan.NotifyChildFederationAssignUpdate).
    /// </summary>
    public class StwChildFederationAssignUpdateMsg
    {
        public int m_nOperation;
        public List<string> m_lstParentUIDList = new List<string>();
        public List<string> m_lstExternalParentUIDList = new List<string>();
        public List<string> m_lstSiteUIDList = new List<string>();
    }

    /// <summary>
    /// Broker message: the channels mapped to a target (a panorama camera) changed
    /// (DataMan.NotifyMappingUpdate).
    /// </summary>
    public class MappingListUpdateList
    {
        /// <summary>
        /// One mapped channel and its parent.
        /// </summary>
        public class MappingInfo
        {
            public string MappingID;
            public string MappingPID;
        }

        public string TargetID;
        public MappingInfo[] Mapping;
    }
}
