/*
 * Template and style selectors for rows of DataVirtualization.VirtualItem: a Level 0 row gets the
 * group template and style, and any other level gets the item ones.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls.Primitives;

namespace OfficeSuite.Organizer.Wpf.Controls;

public class OrganizerListDataTemplateSelector2 : DataTemplateSelector
{
    public DataTemplate ItemDataTemplate { get; set; }
    public DataTemplate GroupDataTemplate { get; set; }

    public override DataTemplate SelectTemplate(object item, DependencyObject container)
    {
        // For example, a Level 1 row falls through to ItemDataTemplate.
        if ((item as DataVirtualization.VirtualItem).Level == 0)
        {
            return GroupDataTemplate;
        }
        return ItemDataTemplate;
    }
}

public class OrganizerListItemStyleSelector2 : StyleSelector
{
    public Style ItemStyle { get; set; }
    public Style GroupStyle { get; set; }

    public override Style SelectStyle(object item, DependencyObject container)
    {
        if ((item as DataVirtualization.VirtualItem).Level == 0)
        {
            return GroupStyle;
        }
        return ItemStyle;
    }
}
