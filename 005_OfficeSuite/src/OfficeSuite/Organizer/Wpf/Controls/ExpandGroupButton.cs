/*
 * Toggle button with two states only; it flips on mouse press, and a double-click flips it again
 * and marks the double-click handled.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace OfficeSuite.Organizer.Wpf.Controls;

public class ExpandGroupButton : ToggleButton
{
    public ExpandGroupButton()
    {
        IsThreeState = false;
        ClickMode = ClickMode.Press;
        MouseDoubleClick += ExpandGroupButton_MouseDoubleClick;
    }

    private void ExpandGroupButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        e.Handled = true;
        IsChecked = !IsChecked;
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        base.OnMouseLeftButtonDown(e);
        // ButtonBase marks the press handled. Clearing the flag lets ancestors that skip handled
        // events, such as an enclosing list item, still react to the press.
        e.Handled = false;
    }
}
