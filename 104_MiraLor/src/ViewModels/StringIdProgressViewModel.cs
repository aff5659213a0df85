using System;
using System.Threading;
using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.ViewModels
{
    /// <summary>
    /// Progress of a task shown in a WorkingDialog: each reported text becomes the dialog's
    /// StateDescription, and Cancel cancels the token that the task was handed.
    /// </summary>
    public class StringIdProgressViewModel : DialogAware, IProgress<string>
    {
        private readonly CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        private string stateDescription;

        public StringIdProgressViewModel()
        {
            CancelCommand = new DelegateCommand(() => cancellationTokenSource.Cancel());
        }

        public ICommand CancelCommand { get; }

        public CancellationToken CancellationToken => cancellationTokenSource.Token;

        public string StateDescription
        {
            get => stateDescription;
            private set => SetProperty(ref stateDescription, value);
        }

        public void Report(string value)
        {
            StateDescription = value;
        }
    }
}
