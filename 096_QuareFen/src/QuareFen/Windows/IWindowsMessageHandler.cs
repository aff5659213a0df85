/*
 * Handles one window message, given the window handle, the message id and its two parameters, and
 * returns an nint result.
 */
namespace QuareFen.Windows;

public interface IWindowsMessageHandler
{
    nint HandleMessage(nint hwnd, int msg, nint wParam, nint lParam, bool handled);
}
