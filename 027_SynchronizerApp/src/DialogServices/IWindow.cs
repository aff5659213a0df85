/*
 * Handle to an opened window that lets callers bring it forward or close it.
 */
namespace SynchronizerApp.DialogServices
{
    public interface IWindow
    {
        void BringWindowToFront();

        void Close();
    }
}
