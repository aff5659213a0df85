using MiraLor.Controls.FileMenuWindow.ViewModels;
using Xunit;

namespace OfficeSuite.Tests.DocumentFramework
{
    /// <summary>
    /// The file menu's entries: an action entry such as Save runs when it is allowed and never becomes the selected page;
    /// a page such as Open is selectable; a separator can be neither chosen nor run.
    /// </summary>
    public class FileMenuItemTests
    {
        private class ActionItem : NonSelectableFileMenuItem
        {
            public ActionItem() : base("Save", "SaveItem", "miStartFileMenuSave") { }

            public bool Allowed { get; set; }

            public int Runs { get; private set; }

            public override bool IsAllowed => Allowed;

            protected override void OnActivate() => Runs++;
        }

        private class PageItem : FileMenuItem
        {
            public PageItem() : base("Open", "OpenItem", "miStartFileMenuOpen", "FileMenuOpen") { }

            public int Leaves { get; private set; }

            protected override void OnDeactivate() => Leaves++;
        }

        [Fact]
        public void AnActionEntryCanRunOnlyWhileAllowedAndIsNeverSelected()
        {
            var save = new ActionItem();
            Assert.False(save.IsSelectable);

            Assert.False(save.ActivateCommand.CanExecute(null));
            save.Allowed = true;
            int changes = 0;
            save.ActivateCommand.CanExecuteChanged += (s, e) => changes++;
            save.FileMenuActivated();
            Assert.Equal(1, changes);
            Assert.True(save.ActivateCommand.CanExecute(null));

            save.ActivateCommand.Execute(null);
            Assert.Equal(1, save.Runs);
        }

        [Fact]
        public void APageIsSelectableAndIsToldWhenItIsLeft()
        {
            var open = new PageItem();
            Assert.True(open.IsSelectable);
            Assert.True(open.ActivateCommand.CanExecute(null));

            open.DeactivateCommand.Execute(null);
            Assert.Equal(1, open.Leaves);
        }

        [Fact]
        public void ASeparatorCanNeitherBeChosenNorRun()
        {
            var separator = new SeparatorFileMenuItem();

            Assert.False(separator.IsSelectable);
            Assert.False(separator.IsAllowed);
            Assert.False(separator.ActivateCommand.CanExecute(null));
        }
    }
}
