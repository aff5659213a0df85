/*
 * A menu item split into a main area and an expand-icon area. Pointing at the icon opens the
 * submenu, and clicking it toggles the submenu. The rest of the item keeps normal MenuItem
 * behaviour, and the Right arrow key also opens the submenu.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor.Controls;

public class SplitMenuItem : MenuItem
{
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // Handlers are attached only if the template has a Border named ExpandIconBackground.
        // Without one, the item acts as a plain MenuItem.
        Border border = GetTemplateChild("ExpandIconBackground") as Border;
        if (border != null)
        {
            border.MouseEnter += Border_MouseEnter;
            border.PreviewMouseLeftButtonDown += Border_PreviewClick;

            // Marking the button-up as handled keeps it from reaching MenuItem's own mouse-up
            // handling, so clicking the icon does not invoke the item.
            border.PreviewMouseLeftButtonUp += (sender, args) => args.Handled = true;
        }
    }

    private void Border_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
    {
        IsSubmenuOpen = true;
    }

    /// <summary>
    /// Runs on button-down in the preview phase and is marked handled, so the press toggles the
    /// submenu instead of starting MenuItem's own press handling.
    /// </summary>
    private void Border_PreviewClick(object sender, System.Windows.RoutedEventArgs e)
    {
        IsSubmenuOpen = !IsSubmenuOpen;
        e.Handled = true;
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        // Right opens a closed submenu and moves focus to its first entry, if that entry is a
        // UIElement. When the submenu is already open, the key passes to the base unhandled.
        if (!e.Handled && e.Key == Key.Right && !IsSubmenuOpen)
        {
            IsSubmenuOpen = true;

            if (Items.Count > 0)
            {
                (Items[0] as UIElement)?.Focus();
            }

            e.Handled = true;
        }

        base.OnKeyDown(e);
    }
}
