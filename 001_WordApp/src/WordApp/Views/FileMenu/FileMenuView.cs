using MiraLor;
using MiraLor.Controls.FileMenuWindow;

namespace WordApp.Views.FileMenu
{
    /// <summary>
    /// The word processor's file menu: 104's FileMenuControl (the one view of the common file menu, which MSWindow shows
    /// in the other document programs) on its file menu view model, shown at a page or deactivated.
    /// </summary>
    public class FileMenuView : FileMenuControl
    {
        private readonly FileMenuWindowViewModel viewModel;

        public FileMenuView(FileMenuWindowViewModel viewModel)
        {
            this.viewModel = viewModel;
            DataContext = viewModel;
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
