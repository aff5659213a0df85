using System;
using System.Windows;

namespace MiraLor.Controls
{
    /// <summary>
    /// A window that drops down like a popup (the filter lists that open under a cell): no caption or
    /// taskbar entry, sized to its content, resizable by its grip, closed when it loses activation.
    /// </summary>
    public class ResizablePopupWindow : Window
    {
        public ResizablePopupWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.CanResizeWithGrip;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.Manual;
            Owner = Application.Current?.MainWindow;
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            if (IsVisible)
            {
                Close();
            }
        }
    }
}
