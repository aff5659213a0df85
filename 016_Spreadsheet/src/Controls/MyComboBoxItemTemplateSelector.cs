/*
 * Chooses among three templates for ColorOrIconItem entries. If the container's chain of templated
 * parents reaches a ComboBox, the selected-item template is used; otherwise items with non-empty
 * Text get the text template and the rest get the plain item template.
 */
using Spreadsheet.ViewModels.Sort;
using System.Windows;
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
    public class MyComboBoxItemTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// This function searches the templated parents for a ComboBox
        /// </summary>
        /// <param name="self">FrameworkElement from where to start searching</param>
        public ComboBox FindParentComboBox(FrameworkElement self)
        {
            // A null start, or reaching the end of the chain, ends the search with null.
            if (self == null)
            {
                return null;
            }

            if (self is ComboBox)
            {
                return self as ComboBox;
            }
            // Recurses through TemplatedParent; a parent that is not a FrameworkElement also ends
            // the search with null.
            return FindParentComboBox(self.TemplatedParent as FrameworkElement);
        }

        public DataTemplate SelectedItemTemplate { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public DataTemplate TextItemTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            //search to see if I'm in the selection header
            FrameworkElement selection = container as FrameworkElement;
            bool isSelected = false;
            // A container that is not a FrameworkElement becomes null here, so it never counts as
            // the selection header.
            ComboBox parent = FindParentComboBox(selection);
            if (parent != null)
            {
                isSelected = true;
            }

            if (isSelected)
            {
                return SelectedItemTemplate;
            }
            else
            {
                // Items that are not ColorOrIconItem have no Text, so they get ItemTemplate.
                if (!string.IsNullOrEmpty((item as ColorOrIconItem)?.Text))
                {
                    return TextItemTemplate;
                } else
                {
                    return ItemTemplate;
                }
                
            }

        }
    }
}
