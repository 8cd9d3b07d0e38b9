using System.Collections.Generic;
using weldeRel.Data;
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
            Assert.True(leaf.IsAncestor(root));
            Assert.True(leaf.IsAncestor(leaf));
            Assert.False(root.IsAncestor(leaf));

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
    }
}
