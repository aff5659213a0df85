/*
 * Header control for a list group, with a Title and an IsExpanded flag that flips when the header
 * is double-clicked. Double-clicks that start inside the template's PART_ToggleButton are left to
 * the button. A press on that button, or a header double-click, first reduces the selection of the
 * enclosing organizer list to the list item that holds the header.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace OfficeSuite.Organizer.Wpf.Controls;

public class GroupHeader : Control
{
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register("Title", typeof(string),
        typeof(GroupHeader), new PropertyMetadata(null));

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    /// <summary>
    /// Defaults to expanded. Because it binds two-way by default, toggling it in the double-click
    /// handler writes back to a bound source without Mode=TwoWay.
    /// </summary>
    public static readonly DependencyProperty IsExpandedProperty =
        DependencyProperty.Register(nameof(IsExpanded), typeof(bool),
        typeof(GroupHeader), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public GroupHeader()
    {
        MouseDoubleClick += GroupHeader_MouseDoubleClick;
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // The part is optional. With no ToggleButton under that name, no button handlers are
        // attached and only the header double-click applies.
        ToggleButton btn = GetTemplateChild("PART_ToggleButton") as ToggleButton;
        if (btn is not null)
        {
            // Double clicks on the button are marked handled; the header still gets its own
            // double-click, which skips clicks inside the button.
            btn.MouseDoubleClick += (s, e) => { e.Handled = true; };
            btn.MouseLeftButtonDown += ToggleButton_MouseLeftButtonDown;
        }
    }

    private void ToggleButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        RemoveParentListViewSelectionIfNeeded(sender);
        // Marking the press handled after the selection is adjusted keeps ancestor handlers that
        // skip handled events from processing it as well.
        e.Handled = true;
    }

    private void GroupHeader_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        // For example, a double-click whose original source is the button's glyph is an
        // IsAncestorOf match, so the handler returns and IsExpanded is left alone.
        if (GetTemplateChild("PART_ToggleButton") is ToggleButton btn && e.OriginalSource is System.Windows.Media.Visual source && btn.IsAncestorOf(source))
        {
            return;
        }
        RemoveParentListViewSelectionIfNeeded(sender);
        e.Handled = true;
        IsExpanded = !IsExpanded;
    }

    private void RemoveParentListViewSelectionIfNeeded(object sender)
    {
        var fe = sender as FrameworkElement;
        // Both lookups must succeed: the ListView ancestor must also implement IOrganizerListView,
        // and a ListBoxItem ancestor must exist. Otherwise the selection is untouched.
        if (fe?.FindParent<ListView>(false) is IOrganizerListView lb)
        {
            if (fe?.FindParent<ListBoxItem>(false) is ListBoxItem lbItem)
            {
                lb.MakeSingleSelection(lbItem);
            }
        }
    }

    public bool IsExpanded
    {
        get => (bool)GetValue(IsExpandedProperty);
        set => SetValue(IsExpandedProperty, value);
    }
}
