/*
 * Holds one directory user: display name, object GUID, email, logon name, description and the
 * groups it belongs to. The two-argument constructor chains to the default one, so the name and
 * Memberships are set and not null right after construction.
 */
using System;
using System.Collections.Generic;

namespace weldeRel.Classes.Util
{
    public class AldenoActiveDirectoryUser
    {
        public string Name { get; set; }

        public Guid UserGuid { get; set; }

        public string Email { get; set; }

        public string LogonName { get; set; }

        public string Description { get; set; }

        public List<AldenoActiveDirectoryGroup> Memberships { get; set; }

        public AldenoActiveDirectoryUser()
        {
            this.Name = string.Empty;
            this.Memberships = new List<AldenoActiveDirectoryGroup>();
        }

        public AldenoActiveDirectoryUser(string name, Guid guid)
            : this()
        {
            this.Name = name;
            this.UserGuid = guid;
        }
    }
}
