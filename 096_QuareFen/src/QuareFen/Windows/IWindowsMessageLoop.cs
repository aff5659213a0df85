/*
 * Drives a window message loop: BeginInvoke queues actions, Run drives the loop, BeginShutdown
 * starts stopping it, and UnhandledException surfaces errors. WndProc is the window-procedure
 * delegate shape.
 */
using System;

namespace QuareFen.Windows;

public interface IWindowsMessageLoop
{
    public delegate nint WndProc(nint hWnd, uint uMsg, nint wParam, nint lParam);

    event EventHandler<Exception> UnhandledException;

    void BeginInvoke(Action action);
    void Run();
    void BeginShutdown();
}
