/*
 * Debounces selection changes and raises SelectionChanged on the WPF dispatcher at background
 * priority. Each TryRaiseSelectionChange cancels the attempt still pending, so only the latest
 * context is raised. While a navigation key is held, it polls every 10 ms and raises once the keys
 * are released. Otherwise, if the previous request came under 150 ms ago, it waits out the rest of
 * that time, and if not it raises at once. The token source and the last request time are shared
 * between calls.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Framework;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Mail.Wpf.Core
{
    internal class SelectionChangeSubject
    {
        private readonly ILogger logger;
        private CancellationTokenSource tokenSource;

        public event EventHandler<object> SelectionChanged;

        private DateTime loadRequestTime = DateTime.MinValue;
        private int delayKeyNavigation = 10;  // ms
        private int delayNonKeyNavigation = 150;  // ms

        public SelectionChangeSubject(ILogger logger)
        {
            this.logger = logger;
        }

        private bool NavigationKeyIsDown() => Keyboard.IsKeyDown(Key.Down) ||
                                              Keyboard.IsKeyDown(Key.Up) ||
                                              Keyboard.IsKeyDown(Key.PageDown) ||
                                              Keyboard.IsKeyDown(Key.PageUp) ||
                                              Keyboard.IsKeyDown(Key.Home) ||
                                              Keyboard.IsKeyDown(Key.End) ||
                                              Keyboard.IsKeyDown(Key.Space);

        void RaiseSelectionChanged(object context, CancellationToken cancellationToken)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
            {
                // Cancellation is checked again here because a newer request can arrive after this
                // raise was queued but before it runs.
                if (!cancellationToken.IsCancellationRequested)
                {
                    SelectionChanged?.Invoke(this, context);
                }
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        public void TryRaiseSelectionChange(object context)
        {
            // Cancelling before disposing ends the old polling loop or delay, and makes the old
            // queued raise a no-op.
            tokenSource?.Cancel();
            tokenSource?.Dispose();
            tokenSource = new CancellationTokenSource();

            TryRaiseSelectionChangeAsync(context, tokenSource.Token).Forget(logger);
        }

        private async Task TryRaiseSelectionChangeAsync(object context, CancellationToken cancellationToken)
        {
            // The previous time is kept before it is overwritten, because the debounce below
            // measures the gap between the two requests.
            var lastRequestTime = loadRequestTime;
            this.loadRequestTime = DateTime.Now;

            if (this.NavigationKeyIsDown())
            {
                // Holding an arrow key puts off the event until the key is released. Each new
                // selection restarts the loop with a new token.
                while (!cancellationToken.IsCancellationRequested)
                {
                    await Task.Delay(delayKeyNavigation);

                    if (cancellationToken.IsCancellationRequested || this.NavigationKeyIsDown())
                    {
                        continue;
                    }

                    this.RaiseSelectionChanged(context, cancellationToken);
                    break;
                }
            }
            else if (DateTime.Now < lastRequestTime.AddMilliseconds(this.delayNonKeyNavigation))
            {
                // Waits only for the rest of the window. For example, a previous request 40 ms
                // earlier gives 150 - 40 = 110 ms.
                await Task.Delay(this.delayNonKeyNavigation - (this.loadRequestTime - lastRequestTime).Milliseconds);

                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }

                this.RaiseSelectionChanged(context, cancellationToken);
            }
            else
            {
                this.RaiseSelectionChanged(context, cancellationToken);
            }
        }
    }
}
