// Stand-in for Telerik UI for WPF's ribbon gallery panel (Telerik.Windows.Controls.RibbonView), which no registry serves
// here: the panel that a ribbon gallery's XAML names as its items panel; only what the suite uses.
using System.Windows.Controls;

namespace Telerik.Windows.Controls.RibbonView.Primitives
{
    /// <summary>
    /// Lays out a gallery's items in rows, side by side, wrapping to the next row where the width runs out.
    /// </summary>
    public class RibbonGalleryPanel : WrapPanel
    {
    }
}
