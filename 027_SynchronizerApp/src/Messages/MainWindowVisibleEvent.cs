/*
 * Event message holding a single flag for the main window's visibility.
 */
namespace SynchronizerApp.Messages
{
    public class MainWindowVisibleEvent
    {
        public MainWindowVisibleEvent(bool visible)
        {
            Visible = visible;
        }

        public bool Visible { get; }
    }
}
