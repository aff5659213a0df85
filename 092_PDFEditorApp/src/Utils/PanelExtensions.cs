using System.Windows;
using System.Windows.Controls;

namespace PDFEditorApp.Utils
{
    /// <summary>
    /// Lets a control that closes itself (a web card, the web cart) leave the panel it stands in,
    /// through 065's removal that keeps the keyboard focus.
    /// </summary>
    public static class PanelExtensions
    {
        public static void RemoveChild(this Panel panel, UIElement child)
        {
            PDF.Controls.FocusUtils.RemoveChild(panel, child);
        }
    }
}
