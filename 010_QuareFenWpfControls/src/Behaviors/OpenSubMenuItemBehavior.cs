/*
 * Makes a Fluent MenuItem open its submenu as soon as the mouse enters it, instead of waiting for
 * a click. The hover handler is hooked only when the item's logical parent is not a
 * DropDownButton, and the same test guards the unhook. On entry, the handler captures the mouse to
 * the surrounding FluentMenuItemPanel, closes any open sibling submenus there, and then opens this
 * item's submenu.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Fluent;
using Microsoft.Xaml.Behaviors;
using QuareFen.Wpf.Controls.MenuItems;

namespace QuareFen.Wpf.Controls.Behaviors;

public class OpenSubMenuItemBehavior : Behavior<global::Fluent.MenuItem>
{
    protected override void OnAttached()
    {
        if (AssociatedObject.LogicalParent is not DropDownButton)
        {
            AssociatedObject.MouseEnter += AssociatedObject_MouseEnter;
        }

        base.OnAttached();
    }

    protected override void OnDetaching()
    {
        if (AssociatedObject.LogicalParent is not DropDownButton)
        {
            AssociatedObject.MouseEnter -= AssociatedObject_MouseEnter;
        }

        base.OnDetaching();
    }

    private void AssociatedObject_MouseEnter(object sender, MouseEventArgs e)
    {
        // Items without children, or whose submenu is already open, are left alone.
        if (AssociatedObject.HasItems && !AssociatedObject.IsSubmenuOpen)
        {
            FluentMenuItemPanel fluentMenuItemPanel = AssociatedObject.FindParent<FluentMenuItemPanel>(false);

            if (fluentMenuItemPanel is not null)
            {
                // SubTree capture keeps mouse input going to the panel and the elements inside it
                // while submenus switch.
                Mouse.Capture(fluentMenuItemPanel, CaptureMode.SubTree);
            }

            if (fluentMenuItemPanel is not null)
            {
                // Each MenuItem returned for the panel with an open submenu is closed. Since this
                // item's own submenu was checked as closed, only it ends up open afterwards.
                foreach (global::Fluent.MenuItem childMenu in fluentMenuItemPanel.ChildrenOfType<global::Fluent.MenuItem>()
                             .Where(item => item.IsSubmenuOpen))
                {
                    childMenu.IsSubmenuOpen = false;
                }
            }

            AssociatedObject.IsSubmenuOpen = true;
        }
    }
}
