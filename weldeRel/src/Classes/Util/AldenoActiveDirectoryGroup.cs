/*
 * Holds one directory group or organizational unit as a name, its object GUID and a description.
 * The name starts empty rather than null.
 */
using System;

namespace weldeRel.Classes.Util
{
    public class AldenoActiveDirectoryGroup
    {
        public string Name { get; set; }

        public Guid GroupGuid { get; set; }

        public string Description { get; set; }

        public AldenoActiveDirectoryGroup()
        {
            this.Name = string.Empty;
        }

        public AldenoActiveDirectoryGroup(string name, Guid guid)
            : this()
        {
            this.Name = name;
            this.GroupGuid = guid;
        }
    }
}
