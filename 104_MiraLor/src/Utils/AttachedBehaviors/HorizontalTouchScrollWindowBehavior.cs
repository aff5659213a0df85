/*
 * Turns horizontal mouse wheel or tilt messages into horizontal scrolling for a WPF window.
 * Setting the attached IsEnabled flag to true on a Window subscribes to SourceInitialized, which
 * hooks the window procedure. The hook extracts the signed wheel delta and scrolls by that amount,
 * using the ScrollViewer under the mouse pointer or its nearest ScrollViewer ancestor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using QuareFen.Logging;

namespace MiraLor.Utils.AttachedBehaviors
{
    public static class HorizontalTouchScrollWindowBehavior
    {
        private const string TAG = nameof(HorizontalTouchScrollWindowBehavior);
        /// <summary>
        /// Win32 message for horizontal wheel movement; its wParam carries the signed delta in the
        /// high word.
        /// </summary>
        private const int WM_MOUSEHWHEEL = 0x20E;

        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
            "IsEnabled", typeof(bool), typeof(HorizontalTouchScrollWindowBehavior)
            , new PropertyMetadata(OnIsEnabled));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        private static void OnIsEnabled(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The hook is installed only in SourceInitialized, so the flag must be true before the
            // window's handle is created; setting it to false never removes anything.
            if (d is Window window && e.NewValue is bool enabled && enabled)
                window.SourceInitialized += Window_SourceInitialized;
        }

        private static void Window_SourceInitialized(object sender, EventArgs e)
        {
            try
            {
                IntPtr hWnd = new WindowInteropHelper(sender as Window).Handle;
                HwndSource.FromHwnd(hWnd).AddHook(Hook);
            }
            catch (Exception ex)
            {
                Log.WriteRelease(TAG, $"Could not hook for wnd_proc: {ex}");
            }
        }


        private static IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_MOUSEHWHEEL)
            {
                OnMouseTilt(HIWORD(wParam));
                // Marked handled even when no ScrollViewer is found under the mouse, so later
                // hooks and the window's default processing skip the message.
                handled = true;
            }

            return IntPtr.Zero;
        }

        private static short HIWORD(IntPtr ptr)
        {
            try
            {
                // Shifting out the low 16 bits and truncating to short keeps the sign: a wParam of
                // 0x00780000 gives 120, and 0xFF880000 gives -120.
                return (short)((long)ptr >> 16);
            }
            catch (Exception ex)
            {
                Log.WriteRelease(TAG, $"Could not extract HIWORD from ptr {ptr}. Exception is: {ex}");
                return 0;
            }
        }

        private static void OnMouseTilt(int tilt)
        {
            var mouseElement = Mouse.DirectlyOver as DependencyObject;
            if (mouseElement != null)
            {
                var scrollViewer = mouseElement as ScrollViewer ?? mouseElement.FindParent<ScrollViewer>(false);
                // Adds the delta directly to the current offset, so a delta of 120 moves 120 units
                // right and a negative delta moves left.
                scrollViewer?.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + tilt);
            }
        }
    }
}
