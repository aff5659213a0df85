/*
 * Backs the updates info dialog. It is constructed with a flag saying whether an update was
 * skipped and the message to show, and it picks one DialogCommand for the dialog's single action.
 * When an update was skipped, the command opens the download page before closing; otherwise it
 * only closes. Closing is signalled only by setting PerformClose, which raises a property change
 * notification, and nothing here closes a window itself.
 */
using MiraLor.Utils;

using Prism.Commands;
using Prism.Mvvm;

using System.Windows;
using System.Windows.Input;

namespace MiraLor.Controls.FileMenuWindow.About.ViewModels
{
    public class UpdatesInfoViewModel : BindableBase
    {
        private string updatePendingMessage;
        private bool performClose;
        private bool isUpdateSkipped;
        private ICommand dialogCommand;

        public UpdatesInfoViewModel(bool isUpdateSkipped, string updateInfoMessage)
        {
            IsUpdateSkipped = isUpdateSkipped;

            // Only the constructor sets IsUpdateSkipped, so the command chosen here never switches
            // afterwards.
            DialogCommand = IsUpdateSkipped ? new DelegateCommand(Update) : new DelegateCommand(Cancel);

            UpdatePendingMessage = updateInfoMessage;
        }

        public bool IsUpdateSkipped
        {
            get
            {
                return isUpdateSkipped;
            }

            private set
            {
                SetProperty(ref isUpdateSkipped, value);
            }
        }

        public bool PerformClose
        {
            get
            {
                return performClose;
            }

            private set
            {
                // SetProperty raises a change notification only when the value differs, so
                // PerformClose goes from false to true once and a second invocation raises
                // nothing.
                SetProperty(ref performClose, value);
            }
        }

        public string UpdatePendingMessage
        {
            get
            {
                return updatePendingMessage;
            }

            private set
            {
                SetProperty(ref updatePendingMessage, value);
            }
        }

        public ICommand DialogCommand
        {
            get
            {
                return dialogCommand;
            }

            private set
            {
                SetProperty(ref dialogCommand, value);
            }
        }

        private void Cancel()
        {
            PerformClose = true;
        }

        private void Update()
        {
            UriUtils.OpenSafe("https://www.downloads.example/download/");
            PerformClose = true;
        }
    }
}
