namespace weldeRel.GUI
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Xml.Linq;

    using Classes;

    using Data.FolderTemplates;

    using GUI.Client;

    /// <summary>
    /// A folder template: its folder tree (ChildNodes) is read from the template's content, and
    /// SaveContent writes it back. The content is one "folders" element holding "folder"
    /// elements (name attribute, FolderPermission children with UserId and BitFlag) and
    /// "definedName" elements (name and profileId attributes).
    /// </summary>
    public class AldenoTemplateModel : ModelBase
    {
        private readonly long _cabinetId;

        public AldenoTemplateModel(Template template, long cabinetId)
        {
            Template = template;
            _cabinetId = cabinetId;
            ChildNodes = ReadNodes(template.Content, null);
        }

        public Template Template { get; private set; }

        public long TemplateId
        {
            get { return Template.TID; }
            set { Template.TID = value; }
        }

        public long LibraryID
        {
            get { return Template.Library; }
            set { Template.Library = value; }
        }

        public string DisplayName
        {
            get { return Template.Name; }
            set
            {
                if (Template.Name != value)
                {
                    Template.Name = value;
                    Changed("DisplayName");
                }
            }
        }

        public ObservableCollection<BasicTreeViewBase> ChildNodes { get; set; }

        /// <summary>
        /// Writes the folder tree into the template's content.
        /// </summary>
        public void SaveContent()
        {
            Template.Content = new XElement("folders", ChildNodes.Select(WriteNode)).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Stores the template; the server's copy (with its id for a new one) replaces it. Throws
        /// TemplateColission when the library has another template of that name.
        /// </summary>
        public void SaveToServer()
        {
            Template saved = GuiServer.Call("AldenoTemplateModel", c =>
            {
                try
                {
                    return c.TemplateSave(Template, _cabinetId);
                }
                catch (System.ServiceModel.FaultException<Commands.AldenoServerError> e) when (e.Detail.Error == Commands.AldenoServerError.ErrorCode.DuplicateName)
                {
                    throw new TemplateColission(DisplayName);
                }
            }, null);
            if (saved != null)
            {
                Template = saved;
                Changed("TemplateId");
            }
        }

        /// <summary>
        /// A copy with its own folder tree, not yet stored (no id).
        /// </summary>
        public AldenoTemplateModel CloneTemplate()
        {
            SaveContent();
            var copy = (Template)Template.Clone();
            copy.TID = -1;
            return new AldenoTemplateModel(copy, _cabinetId);
        }

        private static ObservableCollection<BasicTreeViewBase> ReadNodes(string content, AldenoTemplateFolderTreeViewView parent)
        {
            var nodes = new ObservableCollection<BasicTreeViewBase>();
            if (string.IsNullOrWhiteSpace(content))
                return nodes;
            XElement root;
            try
            {
                root = XElement.Parse(content);
            }
            catch (System.Xml.XmlException)
            {
                return nodes;
            }
            foreach (var node in ReadChildren(root, parent))
                nodes.Add(node);
            return nodes;
        }

        private static List<BasicTreeViewBase> ReadChildren(XElement element, AldenoTemplateFolderTreeViewView parent)
        {
            var ret = new List<BasicTreeViewBase>();
            foreach (XElement e in element.Elements())
            {
                string name = (string)e.Attribute("name") ?? string.Empty;
                if (e.Name == "folder")
                {
                    var folder = new AldenoTemplateFolderTreeViewView(name) { Parent = parent };
                    foreach (XElement p in e.Elements("FolderPermission"))
                    {
                        int bitFlag;
                        long userId;
                        if (int.TryParse((string)p.Attribute("BitFlag"), out bitFlag) && long.TryParse((string)p.Attribute("UserId"), out userId))
                        {
                            var model = new AldenoDocPermissionsModel(new AldenoDocPermissions(bitFlag) { UserID = userId });
                            model.User.UserID = userId;
                            folder.Permissions.Add(model);
                        }
                    }
                    ReadChildren(e, folder).ForEach(folder.ChildNodes.Add);
                    ret.Add(folder);
                }
                else if (e.Name == "definedName")
                {
                    long profileId;
                    long.TryParse((string)e.Attribute("profileId"), out profileId);
                    ret.Add(new AldenoTemplateDefinedNameTreeViewView(name) { Parent = parent, ProfileId = profileId });
                }
            }
            return ret;
        }

        private static XElement WriteNode(BasicTreeViewBase node)
        {
            var folder = node as AldenoTemplateFolderTreeViewView;
            if (folder != null)
            {
                return new XElement("folder", new XAttribute("name", folder.DisplayName ?? string.Empty),
                    folder.Permissions.Select(p => new XElement("FolderPermission",
                        new XAttribute("UserId", p.Permissions.UserID),
                        new XAttribute("BitFlag", (int)p.Permissions.PermissionFlag))),
                    folder.ChildNodes.Select(WriteNode));
            }
            var definedName = node as AldenoTemplateDefinedNameTreeViewView;
            return new XElement("definedName", new XAttribute("name", node.DisplayName ?? string.Empty),
                new XAttribute("profileId", definedName != null ? definedName.ProfileId : 0));
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
