using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Spreadsheet.Utils
{
    /// <summary>
    /// A visual that follows the mouse pointer while a drag runs (the dragged pivot field's label): a popup that the
    /// drag's feedback moves to the pointer, closed when the drag ends.
    /// </summary>
    internal class PreviewCursor
    {
        private readonly Popup _popup;

        internal PreviewCursor(UIElement content)
        {
            _popup = new Popup
            {
                Child = content,
                Placement = PlacementMode.Absolute,
                AllowsTransparency = true,
                IsHitTestVisible = false
            };
        }

        /// <summary>Moves the visual beside the pointer (the mouse events stop while a drag runs, so it is read from the system) and shows or hides it.</summary>
        internal void Show(bool visible)
        {
            if (visible && GetCursorPos(out POINT pt))
            {
                double scale = QuareFen.Wpf.Utils.UIHelper.GetCurrentDPIScaleFactor();
                _popup.HorizontalOffset = pt.X / scale + 12;
                _popup.VerticalOffset = pt.Y / scale + 12;
            }
            _popup.IsOpen = visible;
        }

        internal void Close()
        {
            _popup.IsOpen = false;
            _popup.Child = null;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(out POINT lpPoint);
    }
}
