/*
 * Adapters that let the document library's asynchronous tasks report start, progress, errors and
 * completion back into the WPF application. One forwards every call to a UI callback and serves as
 * its own progress bar. Others complete a TaskCompletionSource that callers await, or run a
 * supplied continuation. Three of them queue the status-text reset and command requery on
 * Application.Current.Dispatcher, so that UI work runs on the dispatcher's thread after End has
 * returned.
 */
using System.Windows;
using System.Windows.Threading;
using DocumentLibrary;
using ExcelLibInterop;
using OfficeSuite.Localization.Resources;
using Spreadsheet.ViewModels;
using System.Threading.Tasks;

namespace Spreadsheet.LibAsyncs
{
    /// <summary>
    /// Wraps an IUIAsyncCallback and acts both as the task callback and as the progress bar the
    /// library reports to, so start, progress and end all reach the same bridged object.
    /// </summary>
    class AsyncTaskCallbackBridge : AsyncTaskCallback, ProgressBar
    {
        IUIAsyncCallback _bridged;

        internal AsyncTaskCallbackBridge(IUIAsyncCallback bridged)
        {
            _bridged = bridged;
        }

        public void End(bool result)
        {
            _bridged.onEnd();
        }

        /// <summary>
        /// Returns itself, so progress reports land in the ProgressBar members below.
        /// </summary>
        public ProgressBar Progress()
        {
            return this;
        }

        /// <summary>
        /// Whether the task may begin is left to the bridged callback's onStart answer.
        /// </summary>
        public bool Start()
        {
            return _bridged.onStart();
        }
        /// <summary>
        /// The error code is dropped and is not passed on to the bridged callback.
        /// </summary>
        public void SetError(int error)
        {
        }

        /// <summary>
        /// This and the other progress members below ignore their argument and return only the
        /// drawing-canceled flag; for example, Progress(0.5) returns whatever isDrawingCanceled()
        /// returns and does not forward 0.5.
        /// </summary>
        public bool SetDescription(string descr)
        {
            return _bridged.isDrawingCanceled();
        }

        public bool Start(string descr)
        {
            return _bridged.isDrawingCanceled();
        }

        public bool Progress(double val)
        {
            return _bridged.isDrawingCanceled();
        }

        public bool ChangeState(bool indetermined)
        {
            return _bridged.isDrawingCanceled();
        }

        /// <summary>
        /// Both End overloads call onEnd, so the bridged callback gets one onEnd for each End call
        /// of either kind.
        /// </summary>
        public void End()
        {
            _bridged.onEnd();
        }
    }

    /// <summary>
    /// Callback with no progress bar whose task is awaited through taskCompletionSource; the field
    /// stays null until Start runs, so End before Start throws NullReferenceException.
    /// </summary>
    class AsyncTaskCallbackEmpty : AsyncTaskCallback
    {
        public TaskCompletionSource<string> taskCompletionSource;
        public int Error;

        public void End(bool result)
        {
            // Completes with the same value whether result is true or false, and releases awaiters
            // before the status reset below is even queued.
            taskCompletionSource.SetResult("");

            // ApplicationIdle runs the reset only once the dispatcher has no higher-priority work
            // pending; InvalidateRequerySuggested then makes WPF raise RequerySuggested so bound
            // commands re-check CanExecute.
            Application.Current.Dispatcher.BeginInvoke(
                    DispatcherPriority.ApplicationIdle,
                    new System.Action(() =>
                    {
                        ViewModelsFactory.DocumentViewModel.StatusText = OfficeStrings.ReadyStatusText;
                        System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                    })
                );
        }


        public ProgressBar Progress()
        {
            return null;
        }

        public bool Start()
        {
            // Each Start replaces the source, so an awaiter must read the field after Start; a
            // Task taken earlier is not completed by the next End.
            taskCompletionSource = new TaskCompletionSource<string>();
            return true;
        }
        public void SetError(int error)
        {
            this.Error = error;
        }
    }

    /// <summary>
    /// Same Start and End contract as AsyncTaskCallbackEmpty, but the queued idle work first raises
    /// the global defined-names-changed event with this callback as sender, and no command requery
    /// follows.
    /// </summary>
    class AsyncTaskCallbackUpdateDefinedNames : AsyncTaskCallback
    {
        public TaskCompletionSource<string> taskCompletionSource;
        public int Error;

        public void End(bool result)
        {
            taskCompletionSource.SetResult("");

            Application.Current.Dispatcher.BeginInvoke(
                    DispatcherPriority.ApplicationIdle,
                    new System.Action(() =>
                    {
                        EventSources.GlobalControlEvents.OnDefinedNamesChanged(this, System.EventArgs.Empty);

                        ViewModelsFactory.DocumentViewModel.StatusText = OfficeStrings.ReadyStatusText;
                    })
                );
        }


        public ProgressBar Progress()
        {
            return null;
        }

        public bool Start()
        {
            taskCompletionSource = new TaskCompletionSource<string>();
            return true;
        }
        public void SetError(int error)
        {
            this.Error = error;
        }
    }

    public class AsyncTaskCallbackPrinting : AsyncTaskCallback
    {
        private ProgressTrackers.PrintProgressTrackerWithDialog _progress;
        public int Error { get; set; }
        /// <summary>
        /// Created once with the object rather than in Start, so callers can take the Task before
        /// the job starts; a second End on the same instance throws InvalidOperationException from
        /// SetResult.
        /// </summary>
        public TaskCompletionSource<bool> taskCompletionSource = new TaskCompletionSource<bool>();

        public AsyncTaskCallbackPrinting(ProgressTrackers.PrintProgressTrackerWithDialog progress)
        {
            _progress = progress;
        }

        /// <summary>
        /// The tracker is ended first and the Task completes second, so code resuming after the
        /// await finds the tracker already ended; nothing is queued to the dispatcher, so both
        /// steps run on the thread that calls End.
        /// </summary>
        public void End(bool result)
        {
            _progress.End();
            taskCompletionSource.SetResult(result);
        }

        public ProgressBar Progress()
        {
            return _progress;
        }

        public bool Start()
        {
            return true;
        }
        public void SetError(int error)
        {
            this.Error = error;
        }

        /// <summary>
        /// Executes the tracker's cancel command with this callback as the parameter; the
        /// null-conditional skips it when no tracker was given.
        /// </summary>
        public void Cancel()
        {
            _progress?.CancelCommand.Execute(this);
        }
    }

    /// <summary>
    /// Hands the task's result and error code to a caller-supplied action on the UI dispatcher and
    /// reports progress through the document view model.
    /// </summary>
    public class AsyncTaskCallbackWithContinuation : AsyncTaskCallback
    {
        private System.Action<bool, int> _continuation;
        public int Error { get; set; }


        public AsyncTaskCallbackWithContinuation(System.Action<bool, int> continuation)
        {
            _continuation = continuation;
        }

        public void End(bool result)
        {
            // Error is read when the queued action runs, not when End is called. If the
            // continuation throws, the status reset and requery below are skipped.
            Application.Current.Dispatcher.BeginInvoke(
                    DispatcherPriority.Normal,
                    new System.Action(() =>
                    {
                       _continuation(result, Error);
                        ViewModelsFactory.DocumentViewModel.StatusText = OfficeStrings.ReadyStatusText;
                        System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                    })
                );
        }


        /// <summary>
        /// The document view model itself serves as this task's progress bar.
        /// </summary>
        public ProgressBar Progress()
        {
            return ViewModelsFactory.DocumentViewModel;
        }

        public bool Start()
        {
            return true;
        }
        public void SetError(int error)
        {
            this.Error = error;
        }
    }
}
