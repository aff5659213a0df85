/*
 * Calendar picker variant of the calendar tree view. It binds no commands of its own, and on load
 * it clears composite command bindings when picker window commands are present. It uses its own
 * item container, whose context menu appears only on root nodes or on nodes that can have
 * children.
 */
using System.Windows;
using System.Windows.Controls;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Calendar.Wpf.Controls.TreeView;

/// <summary>
/// Dummy customization for the calendar picker.
/// Makes sure commands are not bound and overrides the context menu item.
/// </summary>
internal class CalendarPickerAccountItemsTreeView : CalendarAccountItemsTreeView
{
    /// <summary>
    /// Left empty so that the base view's command binding does not happen in the picker.
    /// </summary>
    protected override void BindCommands()
    {
    }

    protected override void OnLoaded()
    {
        if (WindowCommandsProvider.GetCalendarPickerWindowCommands(this) is not null)
        {
            // The bindings are cleared before base.OnLoaded runs.
            CompositeCommandBindings.Clear(this);
        }

        base.OnLoaded();
    }

    protected override DependencyObject GetContainerForItemOverride()
    {
        return new CalendarPickerAccountItemTreeViewItem();
    }

    /// <summary>
    /// Items that already are picker containers are used directly instead of being wrapped in a new
    /// one.
    /// </summary>
    protected override bool IsItemItsOwnContainerOverride(object item)
    {
        return item is CalendarPickerAccountItemTreeViewItem;
    }

    /// <summary>
    ///   Container for each <see cref="CalendarAccountItemNode" />.
    /// </summary>
    public class CalendarPickerAccountItemTreeViewItem : ContextMenuSharpTreeViewItemBase
    {
        protected override ContextMenu GetContextMenu()
        {
            ContextMenu cm = null;
            var node = DataContext as CalendarAccountItemNode;
            if (node is not null)
            {
                // Any other data context, or a leaf node, gets no menu. The as-cast also yields
                // null when the resource is missing or is not a ContextMenu.
                if (node.ViewModel.IsRoot || node.ViewModel.CanHaveChildren)
                {
                    cm =
                        TryFindResource("SharpTreeViewContextMenu")
                            as ContextMenu;
                }
            }

            return cm;
        }
    }
}
