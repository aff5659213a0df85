/*
 * Shows the progress of a root-folder move in a dialog that runs the move itself and will not
 * close early. The constructor subscribes to progress events, which set the file counts, and each
 * count change also raises Percentage. OnDialogOpened runs the move given in the parameters with a
 * token from the shared cancellation source. A close request made before the move ends cancels
 * that token and is refused. Once the move completes or is cancelled, the dialog marks itself
 * finished and asks to close, and closing disposes the source and the subscription.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using Synchronizer.Common.Events;
using SynchronizerApp.Dialogs.DialogParameters;
using SynchronizerApp.Messages;
using System;
using System.Reactive.Linq;
using System.Threading;

namespace SynchronizerApp.ViewModels
{
    public class MoveRootFolderViewModel : DialogAware, IDisposable
    {
        /// <summary>
        /// Shared between OnDialogOpened, which passes its token to the move, and CanCloseDialog,
        /// which cancels it.
        /// </summary>
        private readonly CancellationTokenSource cts;
        private readonly IDisposable progressSubscriber;

        /// <summary>
        /// Starts at 1 so Percentage never divides by zero before the first progress event; a later
        /// event reporting zero total files shows zero percent.
        /// </summary>
        private int totalFiles = 1;
        private int completedFiles = 0;
        private bool finished;
        private bool disposed = false;

        public MoveRootFolderViewModel(IEventPublisher eventPublisher)
        {
            cts = new CancellationTokenSource();

            // Each event sets TotalFiles and then CompletedFiles, so Percentage is raised twice
            // per event; 30 of 120 files shows 25.
            progressSubscriber = eventPublisher.GetEvent<MoveRootFolderProgressEvent>()
                .Subscribe(message =>
                {
                    TotalFiles = message.TotalFiles;
                    CompletedFiles = message.CompletedFiles;
                });
        }

        public int CompletedFiles
        {
            get => completedFiles;
            set
            {
                SetProperty(ref completedFiles, value);
                // Percentage is computed, so a change must be raised by hand whenever either input
                // changes.
                RaisePropertyChanged(nameof(Percentage));
            }
        }

        public int TotalFiles
        {
            get => totalFiles; 
            set
            {
                SetProperty(ref totalFiles, value);
                RaisePropertyChanged(nameof(Percentage));
            } 
        }

        /// <summary>
        /// Math.Round rounds to the nearest integer and sends halves to the even one, so 2 of 3
        /// gives 67 and 1 of 8 (12.5) gives 12.
        /// </summary>
        public int Percentage => TotalFiles == 0 ? 0 : (int)Math.Round((double)CompletedFiles / TotalFiles * 100);

        public override bool CanCloseDialog()
        {
            // A close attempt during the move only requests cancellation; the dialog actually
            // closes through RaiseRequestClose once the move returns.
            if (finished == false)
            {
                cts.Cancel();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Async void, so an exception other than cancellation from the move escapes to the dispatcher
        /// and finished stays false.
        /// </summary>
        public override async void OnDialogOpened(IDialogParameters parameters)
        {
            try
            {
                await (parameters as MoveRootFolderDialogParameters).ExecuteMoveFunc(cts.Token);
            }
            catch (OperationCanceledException)
            {
            }
            // Set after both completion and cancellation, so CanCloseDialog accepts the close
            // requested on the next line.
            finished = true;

            RaiseRequestClose(null);
        }

        public override void OnDialogClosed()
        {
            base.OnDialogClosed();
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls, such as Dispose after OnDialogClosed, do nothing.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                cts?.Dispose();
                progressSubscriber?.Dispose();
            }

            disposed = true;
        }
    }
}
