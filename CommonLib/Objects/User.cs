/*
 * Holds a user's password, login session key and list of further servers, each of which holds its
 * own login session, plus a user group config. The Copy methods give a user copy its own server
 * list and ServerInfo objects, while all other fields come across through MemberwiseClone.
 */
using System;
using System.Collections.Generic;

namespace CommonLib.Channels
{
    public class User : BaseConfig
    {
        /// <summary>
        /// A further management server this user logs in to, with the session it got there.
        /// </summary>
        public class ServerInfo
        {
            public string m_strServerIp = "";
            public int m_nServerPort;
            public string m_strId = "";
            public string m_strPassword = "";
            public Guid m_nSMKey;
            public bool m_bLogInOk;
            public User m_LogInUser;
            public UserGroup m_LogInUserGroup;

            public ServerInfo Copy()
            {
                // MemberwiseClone carries over the address, port, id, password, key and login
                // flag. The user and group are then replaced by their own copies, and a null stays
                // null.
                ServerInfo info = (ServerInfo)MemberwiseClone();
                info.m_LogInUser = m_LogInUser?.Copy();
                info.m_LogInUserGroup = m_LogInUserGroup?.Copy();
                return info;
            }
        }

        public string m_strPassword = "";
        public Guid m_nLogInSMKey;
        public List<ServerInfo> m_lstServerInfo = new List<ServerInfo>();

        public User()
        {
        }

        public User(Guid uuid, Guid parentUuid) : base(uuid, parentUuid)
        {
        }

        public User Copy()
        {
            User user = (User)MemberwiseClone();
            // A null list stays null in the copy. Otherwise each entry is copied in order, with a
            // null entry kept as null, so the length matches the original.
            if (m_lstServerInfo != null)
            {
                user.m_lstServerInfo = new List<ServerInfo>();
                foreach (ServerInfo info in m_lstServerInfo)
                {
                    user.m_lstServerInfo.Add(info?.Copy());
                }
            }
            return user;
        }
    }
}

namespace CommonLib
{
    public class UserGroup : BaseConfig
    {
        public UserGroup()
        {
        }

        public UserGroup(Guid uuid, Guid parentUuid) : base(uuid, parentUuid)
        {
        }

        public UserGroup Copy()
        {
            // This is only a shallow MemberwiseClone, so any reference-type fields are shared with
            // the original.
            return (UserGroup)MemberwiseClone();
        }
    }
}
