// Stand-in for Telerik UI for WPF's ribbon gallery (Telerik.Windows.Controls): a selector of items (the cell styles)
// whose drop-down part opens and closes; only the members the suite calls.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The base of Telerik's selectors: its SelectedItem is the one chosen (clicked).
    /// </summary>
    public class ItemsControlSelector : ListBox
    {
    }

    /// <summary>
    /// Shows its items in the ribbon; IsOpen tells whether its drop-down part is open, ClosePopup closes it.
    /// </summary>
    public class RadRibbonGallery : ItemsControlSelector
    {
        public bool IsOpen { get; set; }

        public void ClosePopup()
        {
            IsOpen = false;
        }
    }
}
