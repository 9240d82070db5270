using System;
using System.Collections.Generic;

namespace CommonLib
{
    /// <summary>
    /// Body of an announcement as the server's web API takes it (serialized to JSON as is).
    /// </summary>
    public class Announcement
    {
        public string AnnouncementID;
        public string AnnouncementTitle;
        public string AnnouncementDate;
        public ulong InitialDate;
        public string InitialAuthorUID;
        public string InitialAuthorName;
        public List<AnnouncementObject> AnnouncementObject;
        public AnnouncementGroup AnnouncementGroup;
    }

    /// <summary>
    /// One entry (one author's text) of an announcement, in the web API's form.
    /// </summary>
    public class AnnouncementObject
    {
        public string AuthorID;
        public string AuthorUID;
        public ulong LastUpdate;
        public string Description;
        public int Status;
    }

    /// <summary>
    /// The user groups an announcement is shown to, in the web API's form.
    /// </summary>
    public class AnnouncementGroup
    {
        public List<string> GroupUID;
    }

    /// <summary>
    /// Query for announcements: the query type selects how the keyword is matched.
    /// </summary>
    public class AnnouncementQuery : BaseObj
    {
        public ANNOUNCEMENT_QUERY_TYPE m_nQueryType;
        public string m_strQueryKeyword = "";
    }
}

namespace CommonLib.Control
{
    /// <summary>
    /// An announcement as the client sees it.
    /// </summary>
    public class AnnouncementInfo : BaseObj
    {
        /// <summary>
        /// One author's entry of the announcement.
        /// </summary>
        public class AnnounceObj
        {
            public string m_strAuthorID = "";
            public Guid m_nAuthorUUID;
            public ulong m_nLastUpdate;
            public string m_strDescription = "";
            public int m_nStautus;
        }

        /// <summary>
        /// The user groups the announcement is shown to.
        /// </summary>
        public class AnnounceGroup
        {
            public List<Guid> m_ltUserGroupUUID = new List<Guid>();
        }

        public uint m_nAnnouncementID;
        public string m_strAnnouncementTitle = "";
        public string m_strAnnouncementDate = "";
        public ulong m_nInitialDate;
        public Guid m_nInitializeAuthorUID;
        public string m_strInitializeAuthorName = "";
        public List<AnnounceObj> m_ltAnnouncementObj = new List<AnnounceObj>();
        public AnnounceGroup m_AnnouncementGroup = new AnnounceGroup();
    }
}
