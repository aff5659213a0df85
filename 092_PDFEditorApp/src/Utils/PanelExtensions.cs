using System.Windows;
using System.Windows.Controls;

namespace PDFEditorApp.Utils
{
    /// <summary>
    /// Lets a control that closes itself (a web card, the web cart) leave the panel it stands in.
    /// </summary>
    public static class PanelExtensions
    {
        public static void RemoveChild(this Panel panel, UIElement child)
        {
            panel.Children.Remove(child);
        }
    }
}
