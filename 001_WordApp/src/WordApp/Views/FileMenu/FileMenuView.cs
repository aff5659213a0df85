using System.Windows.Controls;
using MiraLor;
using MiraLor.Controls.FileMenuWindow;

namespace WordApp.Views.FileMenu
{
    /// <summary>The word processor's file menu: it shows the pages of its file menu view model.</summary>
    public class FileMenuView : UserControl
    {
        private readonly FileMenuWindowViewModel viewModel;

        public FileMenuView(FileMenuWindowViewModel viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
            Content = new FileMenuControl();
        }

        public void SelectFileMenu(string selectedMenu, bool disableBackCommand = false, IFileMenuItemParameters parameters = null)
        {
            viewModel.ActivateFileMenu(selectedMenu, disableBackCommand, parameters);
        }

        public void FileMenuDeactivated()
        {
            viewModel.OnFileMenuDeactivated();
        }
    }
}
