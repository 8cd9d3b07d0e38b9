using System.Collections.Generic;
using System.Linq;
using weldeRel.Classes;
using weldeRel.Data;
using weldeRel.Data.FolderTemplates;
using weldeRel.Data.Profiling;
using weldeRel.GUI;
using Xunit;

namespace weldeRel.Tests
{
    /// <summary>
    /// The view models' own rules that need no WPF: name order, template folder paths and
    /// ancestry, search undo, and the content grid's columns.
    /// </summary>
    public class GuiModelTests
    {
        public GuiModelTests()
        {
            TestEnvironment.Init();
        }

        [Fact]
        public void LogicalOrderComparesDigitRunsAsNumbersAndIgnoresCase()
        {
            var names = new List<string> { "10", "a10", "2", "A2", "b", "007", "a1" };

            names.Sort(LogicalStringSorter.Compare);

            Assert.Equal(new[] { "2", "007", "10", "a1", "A2", "a10", "b" }, names);
            Assert.True(LogicalStringSorter.Compare("Invoice 9", "invoice 10") < 0);
            Assert.True(LogicalStringSorter.Compare("abc", "ab") > 0);
        }

        [Fact]
        public void TemplateFolderKnowsItsPathAndAncestorsAndClonesDeep()
        {
            var root = new AldenoTemplateFolderTreeViewView("Clients");
            var year = new AldenoTemplateFolderTreeViewView("2024") { Parent = root };
            root.ChildNodes.Add(year);
            var leaf = new AldenoTemplateFolderTreeViewView("Invoices") { Parent = year };
            year.ChildNodes.Add(leaf);

            Assert.Equal("Clients\\2024\\Invoices", leaf.FullPath);
            // A folder may not go below itself or below one of its own descendants.
            Assert.True(root.IsAncestor(leaf));
            Assert.True(leaf.IsAncestor(leaf));
            Assert.False(leaf.IsAncestor(root));

            var copy = (AldenoTemplateFolderTreeViewView)year.Clone();
            var copiedLeaf = (AldenoTemplateFolderTreeViewView)copy.ChildNodes[0];
            Assert.NotSame(leaf, copiedLeaf);
            Assert.Same(copy, copiedLeaf.Parent);
            Assert.Same(year, leaf.Parent);
            Assert.True(copy.HasChildren);
        }

        [Fact]
        public void CancelSearchChangesReturnsToTheLastKeptState()
        {
            var model = new AldenoSearchModel(SearchTypes.Advanced) { TextInName = "invoice" };
            model.SetBackupSearchToCurrentSearch();
            model.TextInName = "receipt";

            model.CancelSearchChanges();

            Assert.Equal("invoice", model.TextInName);
            Assert.True(model.IsNewSearch);
        }

        [Fact]
        public void GridRowShowsSizeOnlyForFilesAndRenamesModelChangesToItsColumns()
        {
            var file = new AldenoFileModel(new AldenoFile { DisplayName = "a.pdf", SizeInBytes = 2048 });
            var folderRow = new AldenoDocDataGridView(new AldenoDirectoryModel(new AldenoDirectory { DisplayName = "Folder" }));
            var fileRow = new AldenoDocDataGridView(file);
            var raised = new List<string>();
            fileRow.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            file.DisplayName = "b.pdf";

            Assert.Equal(string.Empty, folderRow.Size);
            Assert.NotEqual(string.Empty, fileRow.Size);
            Assert.Equal(new[] { "Name" }, raised);
            Assert.Equal("b.pdf", fileRow.DisplayName);
        }
    
        [Fact]
        public void TemplateFolderTreeIsReadFromAndWrittenBackToTheTemplateContent()
        {
            string content = "<folders><folder name=\"Clients\"><FolderPermission UserId=\"7\" BitFlag=\"3\" />"
                + "<folder name=\"2024\" /><definedName name=\"Invoice\" profileId=\"12\" /></folder></folders>";
            var model = new AldenoTemplateModel(new Template(5, "Standard", content, 1, false, 0), -1);

            var clients = (AldenoTemplateFolderTreeViewView)model.ChildNodes.Single();
            Assert.Equal(7, clients.Permissions.Single().Permissions.UserID);
            Assert.Equal("Clients\\2024", clients.ChildNodes[0].FullPath);
            Assert.Equal(12, ((AldenoTemplateDefinedNameTreeViewView)clients.ChildNodes[1]).ProfileId);

            clients.AddItemToNode(new AldenoTemplateFolderTreeViewView("Archive"));
            model.SaveContent();
            var reread = new AldenoTemplateModel(model.Template, -1);

            var folder = (AldenoTemplateFolderTreeViewView)reread.ChildNodes.Single();
            Assert.Equal(new[] { "2024", "Invoice", "Archive" }, folder.ChildNodes.Select(c => c.DisplayName));
            Assert.Equal((int)new AldenoDocPermissions(3).PermissionFlag, (int)folder.Permissions.Single().Permissions.PermissionFlag);
            Assert.True(folder.HasChildConflict(new AldenoTemplateFolderTreeViewView("archive")));
        }

        [Fact]
        public void ApplyDialogMergesTemplateFoldersByNameAndKeepsSuggestedNames()
        {
            var template = new AldenoTemplateFolderTreeViewView("Clients");
            template.AddItemToNode(new AldenoTemplateFolderTreeViewView("2024"));
            template.AddItemToNode(new AldenoTemplateDefinedNameTreeViewView("Invoice"));
            var root = new AldenoTemplateFolderTreeViewApplyDialogView("Drawer");

            root.AddFolder(template);
            root.AddFolder(new AldenoTemplateFolderTreeViewView("CLIENTS"));

            var clients = root.ChildNodes.Single();
            Assert.Equal(new[] { "2024" }, clients.ChildNodes.Select(c => c.DisplayName));
            Assert.Equal(new[] { "Invoice" }, clients.SuggestedNames);
            Assert.Same(root, clients.Parent);

            // The preview takes the dialog's tree the same way, folders below folders included.
            var preview = new AldenoTemplateFolderPreviewView("Drawer");
            foreach (var folder in root.ChildNodes)
                preview.AddFolder(folder);
            Assert.Equal("2024", preview.ChildNodes.Single().ChildNodes.Single().DisplayName);
        }

        [Fact]
        public void WorkflowExportFileKeepsActionsRoutesAndSettings()
        {
            var source = new WorkflowModel();
            source.FromXml("<Workflow><Name>Invoices</Name><StartingActionId>1</StartingActionId><PropertiesXml /><Actions>"
                + "<Action Id=\"1\" Type=\"Store\"><Name>Store</Name><PropertiesXml /></Action>"
                + "<Action Id=\"2\" Type=\"Assign\"><Name>Approve</Name><PropertiesXml /></Action>"
                + "</Actions><Connections><Connection From=\"1\" To=\"2\" /></Connections></Workflow>");
            WorkflowActionModel store = source.Actions[0];
            store.SendMessageRecipientIds = new List<long> { 4, 9 };
            store.RetentionDateYears = 7;
            store.StoreLocationDocId = 33;

            var copy = new WorkflowModel();
            copy.FromXml(source.ToXml());

            Assert.Equal("Invoices", copy.Name);
            Assert.True(copy.IsStoreStartingAction());
            WorkflowActionModel copiedStore = copy.StartingAction;
            Assert.Equal(new long[] { 4, 9 }, copiedStore.SendMessageRecipientIds);
            Assert.Equal(7, copiedStore.RetentionDateYears);
            Assert.Equal(33, copiedStore.StoreLocationDocId);
            Assert.Equal("Approve", copiedStore.ToActions.Single().Name);
            // Unset settings read as their defaults.
            Assert.Equal(-1, copy.Actions[1].AutoAssignUserId);
        }

        [Fact]
        public void PreparedSearchNamesNoCabinetsOrUsersWhenAllAreSelected()
        {
            var cabinets = new List<AldenoCabinet> { new AldenoCabinet(1, "A"), new AldenoCabinet(2, "B") };
            var model = new AldenoSearchModel(SearchTypes.Advanced) { AllCabinets = cabinets };
            model.Search.CabinetIDs = new List<long> { 2 };

            model.SetSelectedCabinets();
            model.PrepareSearchValues();
            Assert.Equal(new long[] { 2 }, model.Search.CabinetIDs);

            model.SelectedCabinets = new List<AldenoCabinet>(cabinets);
            model.PrepareSearchValues();
            Assert.Empty(model.Search.CabinetIDs);
        }

        [Fact]
        public void ProfileCloneKeepsEveryAttributeSetting()
        {
            var profile = new AldenoProfile { DisplayName = "Invoice" };
            profile.Attributes.Add(new AldenoAttribute(4, "12.50")
            {
                DisplayName = "Total",
                MaxDecimal = "2",
                Constraint = 3,
                ShowHiddenText = true,
                IsCurrency = "True",
                IsPercentage = "False",
                Data = "<list />",
                Language = "de-DE"
            });

            AldenoAttribute copy = profile.Clone().Attributes.Single();

            Assert.NotSame(profile.Attributes[0], copy);
            Assert.Equal("12.50", copy.Value);
            Assert.Equal("2", copy.MaxDecimal);
            Assert.Equal(3, copy.Constraint);
            Assert.True(copy.ShowHiddenText);
            Assert.Equal("True", copy.IsCurrency);
            Assert.Equal("False", copy.IsPercentage);
            Assert.Equal("<list />", copy.Data);
            Assert.Equal("de-DE", copy.Language);
        }

        [Fact]
        public void ProfileIsEditableOnlyWithEditRightAndNoRetentionLock()
        {
            var doc = new AldenoFile { Permissions = new AldenoDocPermissions { UserCanEdit = true } };
            var model = new AldenoFileModel(doc);
            Assert.True(model.OpenCanEditProfile);

            model.RetentionProtectModify = true;
            Assert.False(model.OpenCanEditProfile);

            Assert.False(new AldenoFileModel(new AldenoFile()).OpenCanEditProfile);
        }
    }
}
