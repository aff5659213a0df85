/*
 * Returns the one configured Style for every tree item, whatever the item or container; returns
 * null when no Style is set.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Core;

public class DefaultTreeViewItemStyleSelector : StyleSelector
{
    public override Style SelectStyle(object item, DependencyObject container)
    {
        return Style;
    }

    public Style Style { get; set; }
}
