#nullable enable
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using MiraLor;
using MiraLor.FileOpening;
using MiraLor.FileSystemInteractions.NewFileNameFormatters;
using MiraLor.InstanceRunner;

namespace PDFCommon
{
    /// <summary>
    /// The steps of the window that a program's window overrides: the side bars shown as tabs of the
    /// window's left and right panes, a file opened in another instance, a new document, the rate
    /// dialog.
    /// </summary>
    public partial class PDFMainWindow
    {
        private readonly Dictionary<SideBarPosition, TabControl> sideBarTabControls = new Dictionary<SideBarPosition, TabControl>();

        /// <summary>The side bars handed to the window (ShowSideBarImpl) whose tabs are not made yet.</summary>
        protected List<SideBarBase> SideBars { get; } = new List<SideBarBase>();

        protected virtual void ShowRateDialogIfNeeded()
        {
        }

        protected virtual void OpenSharedLinkInAnotherInstance(string account, string fileKey, string name)
        {
            Runner.OpenSharedLink(account, fileKey, name);
        }

        protected virtual void RunAnotherInstance(string filePath)
        {
            Runner.OpenLocalFile(filePath);
        }

        protected virtual void RunAnotherInstance(DriveFile driveFile)
        {
        }

        /// <summary>Opens a new, empty document, named by the formatter where one is given.</summary>
        public virtual Task CreateNew(IFileNameFormatter? formatter = null)
        {
            return formatter != null ? ViewModel.Document.OpenNewFile(formatter) : ViewModel.Document.OpenNewFile();
        }

        /// <summary>
        /// Shows the side bar as a tab of the pane on its side: one in no pane yet is handed to
        /// ShowSideBarImpl, then the tabs of the side bars handed so far are made.
        /// </summary>
        public override void ShowSideBar(SideBarBase sideBar)
        {
            if (sideBar.Parent == null)
            {
                ShowSideBarImpl(sideBar);
                InitiateSideBarTabs();
                SideBars.Clear();
                ChangeSideBarsVisibilityIfNeeded();
            }
        }

        /// <summary>The window's side bars that the document change brought in, each shown in the pane on its side.</summary>
        private void ShowSideBarsOnDocumentChange()
        {
            foreach (SideBarBase? sideBar in new[] { PagesViewSideBar, OutlineViewSideBar, LayersSideBar, AttachmentsSideBar, DigitalSignaturesSideBar, CommentsViewSideBar })
            {
                if (sideBar != null)
                    ShowSideBar(sideBar);
            }
        }

        public virtual void ShowSideBarImpl(SideBarBase sideBar)
        {
            TabControlFor(sideBar).Items.Add(TabItemForSideBar(sideBar));
        }

        protected virtual void InitiateSideBarTabs()
        {
        }

        protected virtual void ChangeSideBarsVisibilityIfNeeded()
        {
        }

        protected TabItem TabItemForSideBar(SideBarBase sideBar)
        {
            return new TabItem { Header = sideBar.Name, Content = sideBar };
        }

        /// <summary>
        /// The tab control of the pane on the side bar's side, added the first time to the main content grid's
        /// first (left) or last (right) column.
        /// </summary>
        protected TabControl TabControlFor(SideBarBase sideBar)
        {
            if (!sideBarTabControls.TryGetValue(sideBar.Position, out TabControl? tabControl))
            {
                tabControl = new TabControl();
                Grid.SetColumn(tabControl, sideBar.Position == SideBarPosition.Left ? 0 : 2);
                MainContentGrid?.Children.Add(tabControl);
                sideBarTabControls[sideBar.Position] = tabControl;
            }

            return tabControl;
        }

        /// <summary>Runs the operation as the window's running task; its failure is shown with the message of messageId (its own message when empty).</summary>
        protected Task ProcessOperation(Func<Task> operation, string messageId)
        {
            return SetRunningTask(operation(), nameof(ProcessOperation), string.IsNullOrEmpty(messageId) ? null : messageId);
        }
    }
}
