using MiraLor.EventArguments;
using Prism.Mvvm;
using QuareFen.BrivoVia;
using QuareFen.Localization.Resources;

namespace MiraLor.Controls.FileMenuWindow.Common.ViewModels
{
    /// <summary>
    /// Owner of a list of file-menu places. Each place's Accept calls the Visit overload for its
    /// type; an overload that is not overridden does nothing. Given the account service, a change of
    /// the signed-in user selects the shown view model again when ShouldUpdateSelectedViewModel says
    /// so.
    /// </summary>
    public abstract class OptionVisitorViewModel : BindableBase
    {
        /// <summary>
        /// Set while SelectViewModel runs, so a second call during its awaits is dropped.
        /// </summary>
        protected bool _selectingViewModel;

        protected OptionVisitorViewModel()
        {
        }

        protected OptionVisitorViewModel(IBrivoViaService brivoViaService)
        {
            brivoViaService.UserInfoChanged += OnUserChanged;
            brivoViaService.SignedIn += OnUserChanged;
            brivoViaService.SignedOut += OnUserChanged;
        }

        public virtual void Visit(RecentOpionViewModel recentOption) { }

        public virtual void Visit(RecentFoldersOptionViewModel recentFoldersOption) { }

        public virtual void Visit(OfficeSuiteDriveOptionViewModel officeSuiteDriveOption) { }

        public virtual void Visit(DirectoryBrowseOptionViewModel directoryBrowseOption) { }

        public virtual void Visit(DropboxOptionViewModel dropBoxOption) { }

        public virtual void Visit(GoogleDriveOpitonViewModel googleDriveOption) { }

        public virtual void Visit(OneDriveOptionViewModel oneDriveOption) { }

        public virtual void Visit(BoxDriveOptionViewModel boxDriveOption) { }

        public virtual void Visit(YandexDiskOptionViewModel yandexDiskDriveOption) { }

        public virtual void Visit(MyWorkDriveOptionViewModel myWorkDriveDriveOption) { }

        /// <summary>
        /// Shows the view model of the drive place (or the sign-in view).
        /// </summary>
        protected virtual void SelectViewModel() { }

        protected virtual bool ShouldUpdateSelectedViewModel(UserInfoArgs e) => false;

        /// <summary>
        /// The shared string of that name: the text of a place.
        /// </summary>
        protected string GetTextFromResources(string key) => SharedStrings.ResourceManager.GetString(key, SharedStrings.Culture);

        /// <summary>
        /// The image of a place, which the options hold as its resource name.
        /// </summary>
        protected string GetImageFromResources(string name) => name;

        private void OnUserChanged(object sender, UserInfoArgs e)
        {
            if (ShouldUpdateSelectedViewModel(e))
            {
                SelectViewModel();
            }
        }
    }
}
