/*
 * Turns a double-click on an entry in the data validation list into that entry's edit command,
 * unless the click landed on a button inside the entry. Starting from the clicked element, the
 * handler walks up to find an enclosing button or list item. Visual elements are followed through
 * the visual tree, and content elements such as text runs through their logical parent.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Spreadsheet.ViewModels.SideBars;

namespace Spreadsheet.SideBars;

/// <summary>
/// Interaction logic for DataValidationsListSidebarControl.xaml
/// </summary>
public partial class DataValidationsListSidebarControl : UserControl
{
    public DataValidationsListSidebarControl()
    {
        InitializeComponent();
    }

    private void DataValidations_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        if (e.OriginalSource is not DependencyObject source)
        {
            return;
        }

        if (FindVisualParent<ButtonBase>(source) != null)
        {
            // Ignore clicks on buttons inside the item
            return;
        }

        // Find the ListBoxItem under the mouse
        var item = FindVisualParent<ListBoxItem>(source);
        // A double-click on empty list space finds no ListBoxItem, so nothing runs.
        if (item?.DataContext is not DVUIItem vm)
        {
            return;
        }

        if (vm.EditCommand?.CanExecute(null) == true)
        {
            vm.EditCommand.Execute(null);
            // The event is marked handled only when the command actually runs.
            e.Handled = true;
        }
    }

    private static T? FindVisualParent<T>(DependencyObject source)
        where T : DependencyObject
    {
        while (source != null)
        {
            if (source is T found)
            {
                return found;
            }

            source = GetParent(source);
        }

        return null;
    }

    private static DependencyObject GetParent(DependencyObject source)
    {
        // Content elements are not Visuals, so they fall through to the logical parent checks.
        if (source is Visual || source is System.Windows.Media.Media3D.Visual3D)
        {
            return VisualTreeHelper.GetParent(source);
        }

        if (source is FrameworkElement fe)
        {
            return fe.Parent;
        }

        if (source is FrameworkContentElement ce)
        {
            return ce.Parent;
        }

        return null;
    }
}
