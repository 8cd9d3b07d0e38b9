namespace weldeRel.GUI
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Classes;

    using Classes.Data;

    using Data;

    using GUI.Client;

    /// <summary>
    /// A folder in a folder template: a name, the folders and defined names below it, and the
    /// permissions a folder made from it gets. The permissions live in the template itself, so
    /// saving and loading them is done with the template.
    /// </summary>
    public class AldenoTemplateFolderTreeViewView : BasicTreeViewBase, IDocPermissionsEditable
    {
        public AldenoTemplateFolderTreeViewView(string dName)
            : base(dName)
        {
            ChildNodes = new ObservableCollection<BasicTreeViewBase>();
            Permissions = new List<AldenoDocPermissionsModel>();
        }

        public ObservableCollection<BasicTreeViewBase> ChildNodes { get; private set; }

        public override bool HasChildren => ChildNodes.Count > 0;

        public List<AldenoDocPermissionsModel> Permissions { get; set; }

        public AldenoDoc Doc => null;

        public AldenoCabinet Cabinet => null;

        public event Action PermissionsChanged = () => { };

        public void SavePermissions()
        {
            PermissionsChanged();
        }

        public void LoadPermissions()
        {
        }

        /// <summary>
        /// True when another item here already has item's name (names are compared without case).
        /// </summary>
        public bool HasChildConflict(BasicTreeViewBase item)
        {
            return ChildNodes.Any(c => !ReferenceEquals(c, item) && string.Equals(c.DisplayName, item.DisplayName, StringComparison.OrdinalIgnoreCase));
        }

        public void AddItemToNode(BasicTreeViewBase item)
        {
            item.Parent = this;
            ChildNodes.Add(item);
        }

        /// <summary>
        /// Points every node below this one at its parent again, for a copy taken off the
        /// clipboard, which loses those links.
        /// </summary>
        public void ReatachEventsToChildren()
        {
            foreach (var child in ChildNodes)
            {
                child.Parent = this;
                (child as AldenoTemplateFolderTreeViewView)?.ReatachEventsToChildren();
            }
        }

        /// <summary>
        /// A deep copy: the child nodes and permissions are copied too, and point at the copy.
        /// </summary>
        public override object Clone()
        {
            var copy = (AldenoTemplateFolderTreeViewView)base.Clone();
            copy.PermissionsChanged = () => { };
            copy.Permissions = new List<AldenoDocPermissionsModel>(Permissions);
            copy.ChildNodes = new ObservableCollection<BasicTreeViewBase>(ChildNodes.Select(c =>
            {
                var cc = (BasicTreeViewBase)c.Clone();
                cc.Parent = copy;
                return cc;
            }));
            return copy;
        }
    }

    /// <summary>
    /// A name a template offers for new items below a folder, with the profile such items get.
    /// </summary>
    public class AldenoTemplateDefinedNameTreeViewView : BasicTreeViewBase
    {
        public AldenoTemplateDefinedNameTreeViewView(string dName)
            : base(dName)
        {
        }

        public long ProfileId { get; set; }

        public override bool AllowDrop => false;
    }

    /// <summary>
    /// A node of the tree the apply-template dialog shows: the target's folders merged with the
    /// template's folders, and the names the template suggests.
    /// </summary>
    public class AldenoTemplateFolderTreeViewApplyDialogView : BasicTreeViewBase
    {
        public AldenoTemplateFolderTreeViewApplyDialogView(string dName)
            : base(dName)
        {
            ChildNodes = new ObservableCollection<AldenoTemplateFolderTreeViewApplyDialogView>();
            SuggestedNames = new ObservableCollection<string>();
        }

        public ObservableCollection<AldenoTemplateFolderTreeViewApplyDialogView> ChildNodes { get; private set; }

        public ObservableCollection<string> SuggestedNames { get; private set; }

        public override bool HasChildren => ChildNodes.Count > 0;

        /// <summary>
        /// Adds a template folder and what is below it; a folder of the same name already here is
        /// merged into. A defined name is added as a suggested name. A folder of this dialog's tree
        /// (the preview adds those) is merged in the same way.
        /// </summary>
        public void AddFolder(BasicTreeViewBase folder)
        {
            var templateFolder = folder as AldenoTemplateFolderTreeViewView;
            var dialogFolder = folder as AldenoTemplateFolderTreeViewApplyDialogView;
            if (templateFolder == null && dialogFolder == null)
            {
                if (folder != null)
                    AddSuggestedName(folder.DisplayName);
                return;
            }
            var existing = Find(folder.DisplayName);
            if (existing == null)
            {
                existing = NewNode(folder.DisplayName);
                existing.Parent = this;
                ChildNodes.Add(existing);
            }
            foreach (var child in (IEnumerable<BasicTreeViewBase>)templateFolder?.ChildNodes ?? dialogFolder.ChildNodes)
                existing.AddFolder(child);
        }

        public void AddSuggestedName(string name)
        {
            if (!SuggestedNames.Contains(name, StringComparer.OrdinalIgnoreCase))
                SuggestedNames.Add(name);
        }

        private AldenoTemplateFolderTreeViewApplyDialogView Find(string name)
        {
            return ChildNodes.FirstOrDefault(c => string.Equals(c.DisplayName, name, StringComparison.OrdinalIgnoreCase));
        }

        protected virtual AldenoTemplateFolderTreeViewApplyDialogView NewNode(string name)
        {
            return new AldenoTemplateFolderTreeViewApplyDialogView(name);
        }
    }

    /// <summary>
    /// A folder of the template preview tree.
    /// </summary>
    public class AldenoTemplateFolderPreviewView : AldenoTemplateFolderTreeViewApplyDialogView
    {
        public AldenoTemplateFolderPreviewView(string dName)
            : base(dName)
        {
        }

        protected override AldenoTemplateFolderTreeViewApplyDialogView NewNode(string name)
        {
            return new AldenoTemplateFolderPreviewView(name);
        }
    }
}
