/*
 * On each Loaded, looks up the Border named "DisabledVisual" in this split button's visual tree
 * and makes its background transparent. Any exception from the search is swallowed.
 */
using MiraLor;
using System.Windows;
using System.Windows.Media;

namespace PowerPoint
{
    internal class PPTDisabledPartSplitButton : DisableButtonPartRibbonSplitButton
    {
        public PPTDisabledPartSplitButton()
        {
            this.Loaded += (s, e) =>
            {
                try
                {
                    // The lookup runs on every Loaded, not once, so the change is applied again
                    // whenever the control re-enters the tree.
                    var disabledVisual = MiraLor.Utils.VisualTreeHelperExtentions.FindChildByName<System.Windows.Controls.Border>(this, "DisabledVisual");
                    if (disabledVisual != null)
                        disabledVisual.Background = Brushes.Transparent;
                }
                catch
                { }
            };
        }
    }
}
