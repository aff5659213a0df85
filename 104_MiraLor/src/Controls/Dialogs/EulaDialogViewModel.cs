using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.DialogServices.Parameters;
using MiraLor.DialogServices.Results;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs
{
    /// <summary>
    /// The licence agreement: Accept closes with an accepted result, Decline with a declined one;
    /// closing the window any other way gives no result (the caller treats both as declined).
    /// </summary>
    public class EulaDialogViewModel : DialogAware
    {
        public EulaDialogViewModel()
        {
            AcceptCommand = new DelegateCommand(() => Close(true));
            DeclineCommand = new DelegateCommand(() => Close(false));
        }

        public ICommand AcceptCommand { get; }

        public ICommand DeclineCommand { get; }

        /// <summary>
        /// True when an earlier version of the agreement was accepted, so the dialog tells of
        /// updated terms.
        /// </summary>
        public bool IsUpdate { get; private set; }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            IsUpdate = parameters is EulaDialogParameters eulaParameters && eulaParameters.WasEarlierVersionAccepted;
            RaisePropertyChanged(nameof(IsUpdate));
        }

        private void Close(bool accepted)
        {
            RaiseRequestClose(new EulaDialogResult(accepted));
        }
    }
}
