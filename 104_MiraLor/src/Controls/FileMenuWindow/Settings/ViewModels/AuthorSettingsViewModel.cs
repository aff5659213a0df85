using MiraLor.AppMode;
using MiraLor.Controls.FileMenuWindow.Info;
using MiraLor.ViewModels;

namespace MiraLor.Controls.FileMenuWindow.Settings.ViewModels
{
    /// <summary>
    /// The settings' author section: the author that the open document's changes are written
    /// under (or the one a new document would take), in the application's current mode.
    /// </summary>
    public class AuthorSettingsViewModel : ViewModelBase
    {
        public AuthorSettingsViewModel(AuthorsViewModel authors, IApplicationModeViewModel applicationMode)
        {
            Authors = authors;
            ApplicationMode = applicationMode;
        }

        public AuthorsViewModel Authors { get; }

        public IApplicationModeViewModel ApplicationMode { get; }
    }
}
