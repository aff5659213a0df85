using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace QuareFen.Wpf.Behaviors
{
    /// <summary>
    /// Window behaviours set from XAML or code: HandleAltF4 keeps Alt+F4 from closing the window, and
    /// DisableChromeCaptionContextMenu keeps the system menu from opening on a right click on the caption.
    /// </summary>
    public static class WindowAttachedProperties
    {
        private const int WM_NCRBUTTONUP = 0x00A5;
        private const int HTCAPTION = 2;

        public static readonly DependencyProperty HandleAltF4Property = DependencyProperty.RegisterAttached(
            "HandleAltF4", typeof(bool), typeof(WindowAttachedProperties), new PropertyMetadata(false, OnHandleAltF4Changed));

        public static readonly DependencyProperty DisableChromeCaptionContextMenuProperty = DependencyProperty.RegisterAttached(
            "DisableChromeCaptionContextMenu", typeof(bool), typeof(WindowAttachedProperties), new PropertyMetadata(false, OnDisableChromeCaptionContextMenuChanged));

        public static bool GetHandleAltF4(DependencyObject obj) => (bool)obj.GetValue(HandleAltF4Property);

        public static void SetHandleAltF4(DependencyObject obj, bool value) => obj.SetValue(HandleAltF4Property, value);

        public static bool GetDisableChromeCaptionContextMenu(DependencyObject obj) => (bool)obj.GetValue(DisableChromeCaptionContextMenuProperty);

        public static void SetDisableChromeCaptionContextMenu(DependencyObject obj, bool value) => obj.SetValue(DisableChromeCaptionContextMenuProperty, value);

        private static void OnHandleAltF4Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Window window)
            {
                window.PreviewKeyDown -= OnPreviewKeyDown;
                if ((bool)e.NewValue)
                {
                    window.PreviewKeyDown += OnPreviewKeyDown;
                }
            }
        }

        private static void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.System && e.SystemKey == Key.F4 && GetHandleAltF4((DependencyObject)sender))
            {
                e.Handled = true;
            }
        }

        private static void OnDisableChromeCaptionContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Window window && (bool)e.NewValue)
            {
                if (PresentationSource.FromVisual(window) is HwndSource source)
                {
                    AddHook(source, window);
                }
                else
                {
                    window.SourceInitialized += OnSourceInitialized;
                }
            }
        }

        private static void OnSourceInitialized(object sender, EventArgs e)
        {
            var window = (Window)sender;
            window.SourceInitialized -= OnSourceInitialized;
            AddHook((HwndSource)PresentationSource.FromVisual(window), window);
        }

        private static void AddHook(HwndSource source, Window window)
        {
            source.AddHook((IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) =>
            {
                if (GetDisableChromeCaptionContextMenu(window) && msg == WM_NCRBUTTONUP && wParam.ToInt32() == HTCAPTION)
                {
                    handled = true;
                }

                return IntPtr.Zero;
            });
        }
    }
}
