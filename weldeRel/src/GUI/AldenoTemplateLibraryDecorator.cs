namespace weldeRel.GUI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Xml.Linq;

    using Classes.Data;

    using Data.FolderTemplates;

    /// <summary>
    /// A library of folder templates. TemplateLibraries and TemplateLibrariesWithInactive read the
    /// server's lists each time they are asked for.
    /// </summary>
    public class AldenoTemplateLibraryDecorator : ModelBase
    {
        public AldenoTemplateLibraryDecorator(TemplateLibrary library)
        {
            Library = library;
        }

        public static List<AldenoTemplateLibraryDecorator> TemplateLibraries => GetLibraries(false);

        public static List<AldenoTemplateLibraryDecorator> TemplateLibrariesWithInactive => GetLibraries(true);

        private static List<AldenoTemplateLibraryDecorator> GetLibraries(bool includeInactive)
        {
            List<TemplateLibrary> libs = GuiServer.Call("AldenoTemplateLibraryDecorator", c => c.TemplateLibraryGetLibraryList(includeInactive), null);
            return (libs ?? new List<TemplateLibrary>()).ConvertAll(l => new AldenoTemplateLibraryDecorator(l));
        }

        public TemplateLibrary Library { get; private set; }

        public long LibraryID => Library.LID;

        public string DisplayName
        {
            get { return Library.Name; }
            set
            {
                if (Library.Name != value)
                {
                    Library.Name = value;
                    Changed("DisplayName");
                }
            }
        }

        public bool IsActive
        {
            get { return Library.Active; }
            set { Library.Active = value; Changed("IsActive"); }
        }

        public List<AldenoTemplateModel> Templates
        {
            get { return (Library.Templates ?? new List<Template>()).ConvertAll(t => new AldenoTemplateModel(t, -1)); }
        }

        /// <summary>
        /// Stores the library and, when saveTemplates, each of its templates into it. Throws
        /// TemplateLibColisions when a library of that name exists.
        /// </summary>
        public void SaveToServer(bool saveTemplates = false)
        {
            List<Template> templates = Library.Templates ?? new List<Template>();
            TemplateLibrary saved = GuiServer.Call("AldenoTemplateLibraryDecorator", c =>
            {
                try
                {
                    return c.TemplateLibrarySave(Library);
                }
                catch (System.ServiceModel.FaultException<Commands.AldenoServerError> e) when (e.Detail.Error == Commands.AldenoServerError.ErrorCode.DuplicateName)
                {
                    throw new TemplateLibColisions(DisplayName);
                }
            }, null);
            if (saved == null)
                return;
            if (saveTemplates)
            {
                foreach (Template t in templates)
                {
                    t.Library = saved.LID;
                    GuiServer.Call("AldenoTemplateLibraryDecorator", c => c.TemplateSave(t, -1), null);
                }
            }
            Library = saved;
            Changed("LibraryID");
        }

        /// <summary>
        /// For an imported library: when a library of the same name exists, its templates go into
        /// that one; otherwise the library is stored as a new one with its templates.
        /// </summary>
        public void MergeToExsisting()
        {
            AldenoTemplateLibraryDecorator existing = TemplateLibrariesWithInactive
                .FirstOrDefault(l => string.Equals(l.DisplayName, DisplayName, StringComparison.OrdinalIgnoreCase));
            if (existing == null)
            {
                Library.LID = -1;
                SaveToServer(true);
                return;
            }
            foreach (Template t in Library.Templates ?? new List<Template>())
            {
                t.TID = -1;
                t.Library = existing.LibraryID;
                GuiServer.Call("AldenoTemplateLibraryDecorator", c => c.TemplateSave(t, -1), null);
            }
            Library = existing.Library;
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    /// <summary>
    /// A template library as a node of the library manager's tree; its templates are the child
    /// nodes.
    /// </summary>
    public class AldenoTemplateLibTreeViewView : BasicTreeViewBase, IActiveAware
    {
        public AldenoTemplateLibTreeViewView(AldenoTemplateLibraryDecorator library)
            : base(library.DisplayName)
        {
            LibDeq = library;
            Templates = new ObservableCollection<AldenoTemplateTreeViewView>(
                library.Templates.Select(t => new AldenoTemplateTreeViewView(t) { Parent = this }));
        }

        public AldenoTemplateLibraryDecorator LibDeq { get; private set; }

        public long ID => LibDeq.LibraryID;

        public override string DisplayName
        {
            get { return LibDeq != null ? LibDeq.DisplayName : base.DisplayName; }
            set
            {
                if (LibDeq != null)
                    LibDeq.DisplayName = value;
                base.DisplayName = value;
            }
        }

        public ObservableCollection<AldenoTemplateTreeViewView> Templates { get; private set; }

        public override bool HasChildren => Templates.Count > 0;

        public bool IsActive
        {
            get { return LibDeq.IsActive; }
            set { LibDeq.IsActive = value; Changed("IsActive"); }
        }

        public void RemoveTemplate(AldenoTemplateTreeViewView template)
        {
            Templates.Remove(template);
            LibDeq.Library.Templates?.RemoveAll(t => t.TID == template.Decorator.TemplateId);
            Changed("Templates");
        }

        /// <summary>
        /// Deletes the library and its templates on the server.
        /// </summary>
        public void Shred()
        {
            GuiServer.Call("AldenoTemplateLibTreeViewView", c => c.TemplateLibraryShred(ID));
        }

        /// <summary>
        /// The library with its templates, as written to an export file.
        /// </summary>
        public XElement ToXElement()
        {
            return LibDeq.Library.ToXml2();
        }
    }

    /// <summary>
    /// A template as a node of the library manager's tree.
    /// </summary>
    public class AldenoTemplateTreeViewView : BasicTreeViewBase, IActiveAware
    {
        public AldenoTemplateTreeViewView(AldenoTemplateModel template)
            : base(template.DisplayName)
        {
            Decorator = template;
            IsActive = true;
        }

        public AldenoTemplateModel Decorator { get; private set; }

        public override string DisplayName
        {
            get { return Decorator != null ? Decorator.DisplayName : base.DisplayName; }
            set
            {
                if (Decorator != null)
                    Decorator.DisplayName = value;
                base.DisplayName = value;
            }
        }

        /// <summary>
        /// The template contract has no active flag of its own; this marks the node for the menu.
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Stores the template (see AldenoTemplateModel.SaveToServer).
        /// </summary>
        public void SaveToServer()
        {
            Decorator.SaveToServer();
        }

        /// <summary>
        /// Deletes the template on the server.
        /// </summary>
        public void Shred()
        {
            GuiServer.Call("AldenoTemplateTreeViewView", c => c.TemplateShred(Decorator.TemplateId));
        }

        /// <summary>
        /// The template as written to an export file.
        /// </summary>
        public XElement ToXElement()
        {
            Decorator.SaveContent();
            return Decorator.Template.toXml2();
        }

        public override object Clone()
        {
            var copy = (AldenoTemplateTreeViewView)base.Clone();
            copy.Decorator = Decorator.CloneTemplate();
            return copy;
        }
    }
}
