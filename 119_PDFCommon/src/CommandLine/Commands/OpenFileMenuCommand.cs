/*
 * Startup command that opens the window's file menu at its "Open" entry, then, if a document is
 * already loaded, awaits the first load of that document's authors.
 */
using MiraLor;
using MiraLor.CommandLine.Commands;
using System.Threading.Tasks;

namespace PDFCommon.CommandLine.Commands
{
    public class OpenFileMenuCommand : IStartupCommand
    {
        private MSWindow _window;
        public OpenFileMenuCommand(MSWindow window)
        {
            _window = window;
        }
        public async Task Execute()
        {
            _window.ShowFileMenu(true, "Open");
            // The author load is skipped when no document is open, but the menu is still shown.
            if (_window.ViewModel.Document != null)
            {
                await _window.ViewModel.Document.Authors.InitialLoad();
            }
        }
    }
}
