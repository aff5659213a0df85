/*
 * Startup command used when no file is given: once the dispatcher is idle, it starts loading the
 * authors list and shows the file menu on its Open page.
 */
using System.Windows.Threading;
using MiraLor;
using MiraLor.CommandLine.Commands;

namespace PDFApp.CommandLine.Commands
{
    public class OpenFileMenuCommand : IStartupCommand
    {
        private MSWindow _window;
        private Dispatcher _dispatcher;

        public OpenFileMenuCommand(MSWindow window, Dispatcher dispatcher)
        {
            _window = window;
            _dispatcher = dispatcher;
        }

        public void Execute()
        {
            _dispatcher.InvokeAsync(delegate
            {
                // Unlike OpenFileCommand, InitialLoad is not awaited here, so the menu is shown
                // while loading may still be running.
                _window.ViewModel.Authors.InitialLoad();
                _window.ShowFileMenu(startFileMenuItem: StartFileMenuItems.Open);
            }, DispatcherPriority.ApplicationIdle);
        }
    }
}
