/*
 * Chooses between the group template and the item template for each list entry, based on the
 * entry's IsGroup flag from IListViewDataItem.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.Wpf.Controls
{
    public class OrganizerListDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ItemDataTemplate { get; set; }

        public DataTemplate GroupDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if ((item as IListViewDataItem).IsGroup)
            {
                return this.GroupDataTemplate;
            }

            return this.ItemDataTemplate;
        }
    }
}
