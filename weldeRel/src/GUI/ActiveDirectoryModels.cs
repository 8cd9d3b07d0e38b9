using System;
using weldeRel.Classes.Util;

namespace weldeRel.GUI
{
    /// <summary>
    /// An Active Directory group offered for import, as a grid row.
    /// </summary>
    public class AldenoActiveDirectoryModel : ModelBase
    {
        private bool _shouldAdd;

        public AldenoActiveDirectoryModel(AldenoActiveDirectoryGroup group)
        {
            Group = group;
        }

        public AldenoActiveDirectoryGroup Group { get; private set; }

        public Guid GroupGuid => Group.GroupGuid;

        public string Name => Group.Name;

        public string OwningDomain { get; set; }

        /// <summary>
        /// Already a group of the product (matched by its directory guid).
        /// </summary>
        public bool IsImported { get; set; }

        public bool ShouldAdd
        {
            get { return _shouldAdd; }
            set { _shouldAdd = value; Changed("ShouldAdd"); }
        }
    }

    /// <summary>
    /// An Active Directory user offered for import, as a grid row.
    /// </summary>
    public class AldenoActiveDirectoryUserModel : ModelBase
    {
        public AldenoActiveDirectoryUserModel(AldenoActiveDirectoryUser user)
        {
            User = user;
        }

        public AldenoActiveDirectoryUser User { get; private set; }

        public Guid UserGuid => User.UserGuid;

        public string LogonName => User.LogonName;

        public bool IsImported { get; set; }
    }

    /// <summary>
    /// A DocuSign template listed for choosing.
    /// </summary>
    public class AldenoDocusignTemplateModel
    {
        public string TemplateId { get; set; }
    }
}
