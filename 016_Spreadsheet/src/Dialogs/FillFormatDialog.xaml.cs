/*
 * Provides a brush-and-automation-id item for color lists, a template selector for pattern style
 * combo boxes, and the code-behind of a fill format user control that only builds its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Spreadsheet.Dialogs
{
    public class ColorItem
    {
        public SolidColorBrush Brush { get; set; }
        public string AutomationId { get; set; }
    }

    public class PatternStyleTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ItemTemplate { get; set; }
        public DataTemplate SelectedItemTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DependencyObject parent = container;

            // Walks up the visual tree. A container inside a ComboBoxItem gets ItemTemplate.
            // Anything outside gets SelectedItemTemplate, or ItemTemplate when that is unset.
            while (parent != null)
            {
                if (parent is ComboBoxItem)
                    return ItemTemplate;

                parent = VisualTreeHelper.GetParent(parent);
            }

            return SelectedItemTemplate ?? ItemTemplate;
        }
    }

    /// <summary>
    /// Interaction logic for FillFormatDialog.xaml
    /// </summary>
    public partial class FillFormatDialog : UserControl
    {
        public FillFormatDialog()
        {
            InitializeComponent();
        }

    }
}
