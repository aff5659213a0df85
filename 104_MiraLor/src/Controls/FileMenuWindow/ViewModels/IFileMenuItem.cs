using System.Windows.Input;

namespace MiraLor.Controls.FileMenuWindow.ViewModels
{
    /// <summary>
    /// One entry of the file menu, as the menu and its list behaviour see it.
    /// </summary>
    public interface IFileMenuItem
    {
        string Id { get; }

        bool IsSelectable { get; }

        ICommand ActivateCommand { get; }

        ICommand DeactivateCommand { get; }

        void PreviewActivate(IFileMenuItemParameters parameters);

        void OnUserInteraction();

        void FileMenuActivated();

        void FileMenuDeactivated();
    }
}
