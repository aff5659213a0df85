/*
 * Saves a WPF window's state, restore bounds and actual size into dialog settings when it closes,
 * and puts them back when the same kind of window next opens, keyed by a name built from the
 * application ID and the window's runtime type. Setting IsEnabled to true on a Window hooks four
 * window events in a fixed sequence. Initialized records whether Shift is held and loads the saved
 * size into SizeToRestore. SourceInitialized turns the saved bounds into a Win32 WINDOWPLACEMENT
 * and applies it through user32, or falls back to DefaultWindowState. Closing writes the current
 * values back, and Closed unhooks everything.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Windows.Media;
using MiraLor;
using MiraLor.Settings;
using System.Drawing;
using System.Windows.Forms;

namespace MiraLor.Utils.AttachedBehaviors
{
    //usage: SaveRestoreWindowPositionBehavior2.IsEnabled="True"
    public static class SaveRestoreWindowPositionBehavior2
    {
        /// <summary>
        /// Applied in SourceInitialized only when no saved placement was restored; defaults to
        /// Normal.
        /// </summary>
        public static readonly DependencyProperty DefaultWindowStateProperty =
            DependencyProperty.RegisterAttached("DefaultWindowState", typeof(WindowState),
                typeof(SaveRestoreWindowPositionBehavior2), new PropertyMetadata(WindowState.Normal));

        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool),
                typeof(SaveRestoreWindowPositionBehavior2), new PropertyMetadata(false, OnIsEnabledChanged));

        /// <summary>
        /// Receives the last saved ActualWidth and ActualHeight during Initialized; keeps its
        /// default Size when no entry exists or reading the settings throws.
        /// </summary>
        public static readonly DependencyProperty SizeToRestoreProperty =
            DependencyProperty.RegisterAttached("SizeToRestore", typeof(System.Windows.Size),
                typeof(SaveRestoreWindowPositionBehavior2), new PropertyMetadata());

        /// <summary>
        /// Per-window flag set from the Shift keys during Initialized; while true,
        /// SourceInitialized neither restores a placement nor applies DefaultWindowState, though
        /// saving on close still happens.
        /// </summary>
        private static readonly DependencyProperty IsUserDisabledProperty =
            DependencyProperty.RegisterAttached("IsUserDisabled", typeof(bool),
                typeof(SaveRestoreWindowPositionBehavior2), new PropertyMetadata(false));

        /// <summary>
        /// Values of the Win32 ShowWindow commands stored in WINDOWPLACEMENT.ShowCmd.
        /// </summary>
        private const int SW_SHOWNORMAL = 1;

        private const int SW_SHOWMINIMIZED = 2;

        private const int SW_SHOWMAXIMIZED = 3;

        /// <summary>
        /// Passed by reference so the native side reads the struct built in SourceInitialized.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool SetWindowPlacement(IntPtr hWnd,
           [In] ref WindowPlacement.WINDOWPLACEMENT lpwndpl);

        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(IntPtr hWnd,
           out WindowPlacement.WINDOWPLACEMENT lpwndpl);

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(SaveRestoreWindowPositionBehavior2.IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(SaveRestoreWindowPositionBehavior2.IsEnabledProperty, value);
        }

        public static WindowState GetDefaultWindowState(DependencyObject obj)
        {
            return (WindowState) obj.GetValue(SaveRestoreWindowPositionBehavior2.DefaultWindowStateProperty);
        }

        public static void SetDefaultWindowState(DependencyObject obj, WindowState value)
        {
            obj.SetValue(SaveRestoreWindowPositionBehavior2.DefaultWindowStateProperty, value);
        }

        public static System.Windows.Size GetSizeToRestore(DependencyObject obj)
        {
            return (System.Windows.Size) obj.GetValue(SaveRestoreWindowPositionBehavior2.SizeToRestoreProperty);
        }

        public static void SetSizeToRestore(DependencyObject obj, System.Windows.Size value)
        {
            obj.SetValue(SaveRestoreWindowPositionBehavior2.SizeToRestoreProperty, value);
        }

        private static bool GetIsUserDisabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(SaveRestoreWindowPositionBehavior2.IsUserDisabledProperty);
        }

        private static void SetIsUserDisabled(DependencyObject obj, bool value)
        {
            obj.SetValue(SaveRestoreWindowPositionBehavior2.IsUserDisabledProperty, value);
        }

        /// <summary>
        /// WPF calls this only when the value actually changes, so setting true twice does not
        /// subscribe twice; targets that are not a Window are ignored.
        /// </summary>
        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Window window = d as Window;
            if (window != null)
            {
                if ((bool)e.NewValue)
                {
                    window.Initialized += Window_Initialized;
                    window.SourceInitialized += Window_SourceInitialized;
                    window.Closing += Window_Closing;
                    window.Closed += Window_Closed;
                }
                else
                {
                    window.Initialized -= Window_Initialized;
                    window.SourceInitialized -= Window_SourceInitialized;
                    window.Closing -= Window_Closing;
                    window.Closed -= Window_Closed;
                }
            }
        }

        /// <summary>
        /// Scales device-independent units by the window's device transform and truncates to int,
        /// e.g. 1.5 scaling turns 800 units into 1200 pixels and 62.5 pixels into 62; it needs a
        /// presentation source, so it is called only from SourceInitialized onward.
        /// </summary>
        private static void TransformToPixels(Window window, double unitX, double unitY, out int pixelX, out int pixelY)
        {
            Matrix matrix = PresentationSource.FromVisual(window).CompositionTarget.TransformToDevice;
            pixelX = (int) (matrix.M11 * unitX);
            pixelY = (int) (matrix.M22 * unitY);
        }

        /// <summary>
        /// Runs after the native handle exists, which SetWindowPlacement needs, and before the
        /// window is shown, so the restored position appears without a visible jump.
        /// </summary>
        private static void Window_SourceInitialized(object sender, EventArgs e)
        {

            Window window = sender as Window;
            if (window != null && !SaveRestoreWindowPositionBehavior2.GetIsUserDisabled(window))
            {
                bool restored = false;

                // Uses the first settings entry whose name matches this window's key.
                var wPlacement = OfficeSuiteConfiguration.DialogSettings.ReadOnly.WindowPlacements.FirstOrDefault(
                    wp => wp.Name == GetWindowName(window));

                if (wPlacement != null)
                {
                    WindowPlacement.WINDOWPLACEMENT placement = new WindowPlacement.WINDOWPLACEMENT();
                    // Win32 requires Length to hold the struct size before the placement is used.
                    placement.Length = Marshal.SizeOf(typeof(WindowPlacement.WINDOWPLACEMENT));

                    // Only maximized or normal is kept, so a window saved while minimized reopens
                    // in its normal state.
                    placement.ShowCmd =
                        wPlacement.WindowState ==
                        System.Windows.WindowState.Maximized
                            ? SW_SHOWMAXIMIZED
                            : SW_SHOWNORMAL; // SW_SHOWNORMAL => Restore the window without maximizing

                    // Only NormalPosition comes from settings; the minimized and maximized
                    // positions are set to -1.
                    placement.MinPosition.X = -1;
                    placement.MinPosition.Y = -1;
                    placement.MaxPosition.X = -1;
                    placement.MaxPosition.Y = -1;

                    // Origin and size are converted separately, then right and bottom are derived,
                    // e.g. Left 100, Top 50, Width 800, Height 600 at 1.25 scaling give RECT(125,
                    // 62, 1125, 812).
                    int temp1, temp2;
                    TransformToPixels(window, wPlacement.RestoreBounds.Left, wPlacement.RestoreBounds.Top, out temp1,
                        out temp2);

                    int temp3, temp4;
                    TransformToPixels(window, wPlacement.RestoreBounds.Width, wPlacement.RestoreBounds.Height, out temp3,
                        out temp4);

                    placement.NormalPosition = new WindowPlacement.RECT(temp1, temp2, temp1 + temp3, temp2 + temp4);

                    // False means the placement was rejected as empty or off-screen, which
                    // triggers the fallback below.
                    restored = RestoreWindowPlacementInterop(window, placement);
                }

                // Restore normally
                if (!restored)
                {
                    window.WindowState = SaveRestoreWindowPositionBehavior2.GetDefaultWindowState(window);
                }
            }
        }

        /// <summary>
        /// Full type name plus application ID, so all instances of one window class share one saved
        /// entry per application ID.
        /// </summary>
        private static string GetWindowName(Window window)
        {
            return
                EldaNix.ApplicationID.ToString() + "." + window.GetType().ToString();
        }

        /// <summary>
        /// Writes through the settings' Open callback, creating and naming the entry on first save;
        /// RestoreBounds keeps the normal-state bounds even while the window is maximized, so
        /// reopening maximized still has a proper size to restore to.
        /// </summary>
        private static void SavePlacement(Window window)
        {
            OfficeSuiteConfiguration.DialogSettings.Open(
                (factory, setting) =>
                {
                    string name = GetWindowName(window);

                    var wPlacement =
                        setting.WindowPlacements.FirstOrDefault(
                            wp =>
                            wp.Name == name);

                    if (wPlacement == null)
                    {
                        wPlacement = factory.Create<IWindowPlacement>();
                        setting.WindowPlacements.Add(wPlacement);

                        wPlacement.Name = name;
                    }

                    wPlacement.WindowState = window.WindowState;
                    wPlacement.RestoreBounds.Left = window.RestoreBounds.Left;
                    wPlacement.RestoreBounds.Top = window.RestoreBounds.Top;
                    wPlacement.RestoreBounds.Width = window.RestoreBounds.Width;
                    wPlacement.RestoreBounds.Height = window.RestoreBounds.Height;

                    // ActualWidth and ActualHeight are stored separately from RestoreBounds and
                    // later feed SizeToRestore.
                    wPlacement.Size.Width = window.ActualWidth;
                    wPlacement.Size.Height = window.ActualHeight;
                });
        }

        /// <summary>
        /// Returns true only after SetWindowPlacement has been called and the WPF WindowState set
        /// to match; any early exit returns false.
        /// </summary>
        private static bool RestoreWindowPlacementInterop(Window window,
            WindowPlacement.WINDOWPLACEMENT placement)
        {
            bool ret = false;
            IntPtr hwnd = new WindowInteropHelper(window).Handle;

            // Prevent flashing if the placement is stupid
            if (placement.NormalPosition.Width == 0 || placement.NormalPosition.Height == 0)
            {
                return ret;
            }

            // Flags are cleared and a minimized command becomes normal, so this path never opens a
            // window minimized.
            placement.Flags = 0;
            placement.ShowCmd = (placement.ShowCmd == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : placement.ShowCmd);

            // Only normal placements are screen-checked; a maximized window is placed by the
            // system on a monitor, so it skips this test.
            if (placement.ShowCmd == SW_SHOWNORMAL && !IsVisibleOnAnyScreen(placement.NormalPosition))
            {
                return ret;
            }
            SetWindowPlacement(hwnd, ref placement);
            // WindowState is set to match the applied command so WPF's state agrees with the
            // native window.
            if (placement.ShowCmd == SW_SHOWMAXIMIZED)
            {
                window.WindowState = System.Windows.WindowState.Maximized;
            }
            else
            {
                window.WindowState = System.Windows.WindowState.Normal;
            }
            ret = true; 
            return ret;
        }

        /// <summary>
        /// Fires before SourceInitialized, so the Shift check here decides restoring for this whole
        /// opening of the window.
        /// </summary>
        private static void Window_Initialized(object sender, EventArgs e)
        {
            Window window = sender as Window;
            if (window != null)
            {
                SaveRestoreWindowPositionBehavior2.SetIsUserDisabled(window, Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift));
                if (!SaveRestoreWindowPositionBehavior2.GetIsUserDisabled(window))
                {
                    try
                    {
                        // Any exception while reading settings is swallowed, leaving SizeToRestore
                        // at its previous value.
                        var wPlacement = OfficeSuiteConfiguration.DialogSettings.ReadOnly.WindowPlacements.FirstOrDefault(
                            wp => wp.Name == GetWindowName(window));

                        if (wPlacement != null)
                        {
                            SetSizeToRestore(window, new System.Windows.Size(wPlacement.Size.Width, wPlacement.Size.Height));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private static void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Window window = sender as Window;
            if (window != null)
            {
                // Save errors are ignored so closing is never blocked.
                try
                {
                    // Closing may be cancelled by other handlers after this runs, so the placement
                    // can be saved more than once for one window.
                    SavePlacement(window);

                }
                catch (Exception)
                {
                }
            }
        }

        private static void Window_Closed(object sender, EventArgs e)
        {
            Window window = sender as Window;
            if (window != null)
            {
                // The handlers come off once the window has closed, so a cancelled close still
                // saves when the window closes later.
                window.Closing -= Window_Closing;
                window.Initialized -= Window_Initialized;
                window.SourceInitialized -= Window_SourceInitialized;
                window.Closed -= Window_Closed;
            }
        }

        /// <summary>
        /// Compares width and height only; the rectangles' positions are ignored.
        /// </summary>
        private static bool IsEqualRectSize(WindowPlacement.RECT r1, WindowPlacement.RECT r2)
        {
            if (r1.Width != r2.Width)
                return false;
            if (r1.Height != r2.Height)
                return false;
            return true;
        }

        /// <summary>
        /// A rectangle counts as visible only when it overlaps some screen's working area by more
        /// than 10 pixels in both directions, e.g. Left -790 and Right 10 on a screen starting at 0
        /// overlap by exactly 10 and are rejected.
        /// </summary>
        private static bool IsVisibleOnAnyScreen(WindowPlacement.RECT rect)
        {
            // Converts the Win32 right and bottom edges into a width and height for
            // System.Drawing.
            Rectangle rectMy = new Rectangle(rect.Left, rect.Top, rect.Right - rect.Left, rect.Bottom - rect.Top);

            foreach (Screen screen in Screen.AllScreens)
            {
                if (screen.WorkingArea.IntersectsWith(rectMy))
                {

                    Rectangle visibleNow = screen.WorkingArea;
                    visibleNow.Intersect(rectMy);
                    if (visibleNow.Width > 10 && visibleNow.Height > 10)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
