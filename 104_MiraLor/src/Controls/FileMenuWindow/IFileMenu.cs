using System.Windows.Input;
using MiraLor.Controls.FileMenuWindow.ViewModels;

namespace MiraLor.Controls.FileMenuWindow
{
    /// <summary>
    /// What the file menu's pages may ask of the menu that holds them: close it, run an application
    /// command on the main window, or switch to another page; and which page is shown.
    /// </summary>
    public interface IFileMenu
    {
        void Close();

        void RunAppCommand(RoutedCommand command, object parameter = null);

        void ActivateFileMenu(string menuItem, IFileMenuItemParameters parametrs = null);

        IFileMenuItem SelectedMenuItem { get; }
    }
}
