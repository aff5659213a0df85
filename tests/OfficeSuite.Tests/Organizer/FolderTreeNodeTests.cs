using OfficeSuite.Controls.Wpf.SharpTreeView;
using Xunit;

namespace OfficeSuite.Tests.Organizer
{
    // The folder tree's nodes: a lazy node loads its children once, on its first expansion, and a
    // child knows its parent and depth while it is in the tree.
    public class FolderTreeNodeTests
    {
        private class FolderNode : SharpTreeNode
        {
            public int Loads;

            public FolderNode(bool lazy)
            {
                LazyLoading = lazy;
            }

            protected override void LoadChildren()
            {
                Loads++;
                Children.Add(new FolderNode(false));
            }
        }

        [Fact]
        public void ALazyFolderLoadsItsSubfoldersOnceWhenFirstExpanded()
        {
            var root = new FolderNode(false);
            var folder = new FolderNode(true);
            root.Children.Add(folder);
            Assert.Empty(folder.Children);

            folder.IsExpanded = true;
            folder.IsExpanded = false;
            folder.IsExpanded = true;

            Assert.Equal(1, folder.Loads);
            Assert.Same(folder, folder.Children[0].Parent);
            Assert.Equal(2, folder.Children[0].Level);
            root.Children.Remove(folder);
            Assert.Null(folder.Parent);
        }
    }
}
