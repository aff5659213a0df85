/*
 * Gives list entries the group style or the item style, based on the IsGroup flag that each
 * IListViewDataItem reports.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Controls
{
    public class OrganizerListItemStyleSelector : StyleSelector
    {
        public Style ItemStyle { get; set; }

        public Style GroupStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if ((item as IListViewDataItem).IsGroup)
            {
                return this.GroupStyle;
            }

            return this.ItemStyle;
        }
    }
}
