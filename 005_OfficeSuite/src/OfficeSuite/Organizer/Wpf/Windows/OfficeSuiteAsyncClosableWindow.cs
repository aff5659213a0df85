/*
 * Window whose closing can be delayed or vetoed asynchronously by WindowClosing handlers. A plain
 * close is cancelled in OnClosing, which schedules CloseAsyncInternal on the dispatcher. That
 * raises WindowClosing and, unless a handler cancels, hides the window, awaits the handlers'
 * pending tasks and calls Close again, which goes through because isClosing is set. closeTcs
 * carries the outcome to CloseAsync callers, and isClosing blocks reentry.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using QuareFen;
using QuareFen.Wpf.Windows;
using OfficeSuite.Organizer.Wpf.EventArguments;

namespace OfficeSuite.Organizer.Wpf.Windows
{
    [Obsolete("Use ConfirmWindowCloseBehavior instead")]
    public class OfficeSuiteAsyncClosableWindow : OfficeSuiteWindow, IAsyncClosable
    {
        /// <summary>
        /// Replaced for each close attempt, and any earlier source is cancelled first.
        /// </summary>
        private TaskCompletionSource<object> closeTcs;
        private bool isClosing = false;

        public event EventHandler<WindowClosingEventArgs> WindowClosing;

        public OfficeSuiteAsyncClosableWindow()
            : base()
        {
            Closing += OnClosing;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (isClosing == false)
            {
                closeTcs?.TrySetCanceled();
                closeTcs = new TaskCompletionSource<object>();

                e.Cancel = true;
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    CloseAsyncInternal(notifyObservers: true, sessionEnding: false).Forget(ErrorHandler.DoNothing);
                });
            }

            // Runs on both paths, so the current source completes as soon as any Closing event
            // finishes. TrySetResult leaves a source that is already cancelled or completed
            // unchanged.
            closeTcs.TrySetResult(null);
        }

        private async Task CloseAsyncInternal(bool notifyObservers, bool sessionEnding)
        {
            // A second request while one is in progress returns at once and does nothing.
            if (isClosing is true)
            {
                return;
            }

            try
            {
                isClosing = true;

                bool cancel = false;
                var pendingOperations = Enumerable.Empty<Task>();
                if (notifyObservers is true)
                {
                    WindowClosingEventArgs args = new WindowClosingEventArgs()
                    {
                        SessionEnding = sessionEnding,
                    };

                    // Handlers must set Cancel and PendingOperations synchronously, because both
                    // are read immediately after the call returns.
                    WindowClosing?.Invoke(this, args);
                    cancel = args.Cancel;
                    pendingOperations = args.PendingOperations;
                    if (cancel is true)
                    {
                        // A veto cancels the task returned to CloseAsync callers, and the window
                        // stays open.
                        closeTcs?.TrySetCanceled();
                    }
                }

                if (cancel is false)
                {
                    try
                    {
                        // The window disappears while pending operations run. The finally block
                        // still closes it if one of them faults, and the fault then reaches the
                        // Forget handler.
                        Hide();
                        await Task.WhenAll(pendingOperations);
                    }
                    finally
                    {
                        Close();
                    }
                }
            }
            finally
            {
                // The flag is reset only after Close has returned, so the nested Closing event
                // seen during that Close passes straight through.
                isClosing = false;
            }
        }

        /// <summary>
        /// When notifyObservers is false, no event is raised and the window is hidden and closed
        /// directly. The returned task completes when the resulting Closing event runs.
        /// </summary>
        public Task CloseAsync(bool notifyObservers, bool sessionEnding)
        {
            closeTcs?.TrySetCanceled();
            closeTcs = new TaskCompletionSource<object>();
            CloseAsyncInternal(notifyObservers, sessionEnding).Forget(ErrorHandler.DoNothing);

            return closeTcs.Task;
        }
    }
}
