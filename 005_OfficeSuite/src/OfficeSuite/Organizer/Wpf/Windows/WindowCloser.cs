/*
 * Runs an asynchronous close handler for a closable view model. Attach stores the closing
 * arguments; HandleWindowClosing passes them to the handler together with a force flag. ForceClose
 * sets that flag and raises the view model's CloseInteraction. Exceptions from the handler are
 * logged, and the flag is reset to false in every case.
 */
using System;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Wpf.EventArguments;

namespace OfficeSuite.Organizer.Wpf.Windows
{
    public class WindowCloser
    {
        private bool forceClose;
        private WindowClosingEventArgs args;

        private readonly Func<WindowClosingEventArgs, bool, Task> onCloseAction;
        private readonly IClosableViewModel closableWindow;
        private readonly ILogger logger;

        public WindowCloser(IClosableViewModel closableWindow, ILogger logger, Func<WindowClosingEventArgs, bool, Task> onCloseAction)
        {
            this.logger = logger;
            this.closableWindow = closableWindow;
            this.onCloseAction = onCloseAction;
        }

        public void Attach(WindowClosingEventArgs args)
        {
            // Replaces any earlier arguments; the handler gets whichever were attached last, or
            // null if none were.
            this.args = args;
        }

        public async Task HandleWindowClosing()
        {
            try
            {
                await this.onCloseAction(this.args, this.forceClose);
            }
            catch (Exception e)
            {
                logger.LogException(e);
            }
            finally
            {
                this.forceClose = false;
            }
        }

        public Task ForceClose()
        {
            // The flag is set before raising, so a HandleWindowClosing call made during the
            // interaction passes true.
            this.forceClose = true;
            return closableWindow.CloseInteraction.RaiseAsync();
        }
    }
}
