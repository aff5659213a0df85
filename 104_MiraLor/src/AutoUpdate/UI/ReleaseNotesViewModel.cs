using System.Windows.Input;
using MiraLor.DialogServices.Results;
using Prism.Commands;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.AutoUpdate.UI
{
    /// <summary>
    /// The update dialog: shows the new version's release notes and closes with the user's choice,
    /// install now or skip this version (None until one is made).
    /// </summary>
    public class ReleaseNotesViewModel : DialogAware
    {
        public ReleaseNotesViewModel(string releaseNotes)
        {
            ReleaseNotes = releaseNotes;
            InstallCommand = new DelegateCommand(() => Close(UpdateDialogResult.Install));
            SkipCommand = new DelegateCommand(() => Close(UpdateDialogResult.Skip));
        }

        public string ReleaseNotes { get; }

        public ICommand InstallCommand { get; }

        public ICommand SkipCommand { get; }

        public UpdateDialogResult Result { get; private set; }

        private void Close(UpdateDialogResult result)
        {
            Result = result;
            RaiseRequestClose();
        }
    }
}
