using QuareFen.Windows;

namespace QuareFen.Wpf.Windows
{
    /// <summary>
    /// Hands the window messages that the application receives (those of the session's end among
    /// them) to the handlers registered with it, once started.
    /// </summary>
    public interface IWindowsMessageHook
    {
        void RegisterHandler(IWindowsMessageHandler handler);

        void Start();
    }
}
