/*
 * Main window that blocks Alt+Space through a Win32 message hook and closes itself when it is
 * minimized or maximized.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using QuareFen.Wpf.Windows;

namespace SynchronizerApp.Views;

public partial class MainWindow : OfficeSuiteWindow
{
    private const int SYSKEYDOWN = 0x0104;
    private const int SPACE = 0x20;
        
    public MainWindow()
    {
        InitializeComponent();
    }

    protected override void OnSourceInitialized(EventArgs e)
    {
        base.OnSourceInitialized(e);
        // The hook is added here because the window handle first exists once the source is
        // initialized.
        var wndHandle = new WindowInteropHelper(this).Handle;
        var hwndSource = HwndSource.FromHwnd(wndHandle);
        hwndSource.AddHook(WndProc);
    }

    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        // A system key-down for Space is Alt+Space, which opens the system menu; setting handled
        // keeps the message from reaching the window.
        if (msg == SYSKEYDOWN && wParam.ToInt32() == SPACE)
        {
            handled = true;
        }

        return IntPtr.Zero;
    }

    private void MainWindow_OnStateChanged(object sender, EventArgs e)
    {
        if (WindowState != WindowState.Normal)
            Close();
    }
}
