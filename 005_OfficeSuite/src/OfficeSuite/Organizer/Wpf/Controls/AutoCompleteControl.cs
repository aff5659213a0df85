/*
 * Abstract WPF control that shows a popup list of suggestions for typed text and lets the keyboard
 * or mouse pick one. Derived classes pass text to OnTextInput, which runs the FilteringBehavior
 * asynchronously, cancels any earlier run, and then opens the popup with the first entry selected
 * or closes it if the list is empty. Tab, Enter or a click on a list item takes the selected item,
 * closes the popup and hands the item to TrySelectItem. Up and Down move the selection within
 * bounds, and Escape closes. The template must be applied first, because listBox and popup come
 * from PART_ListBox and PART_Popup in OnApplyTemplate.
 */
using System.Collections;
using static System.Math;
using System.Threading;

namespace OfficeSuite.Organizer.Wpf.Controls;

using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Framework.Wpf;
using QuareFen;
using QuareFen.Wpf.Controls;

public abstract class AutoCompleteControl : Control, IPopupWrapperOwner
{
    public static readonly DependencyProperty ItemsSourceProperty =
        DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(AutoCompleteControl), new PropertyMetadata(null));

    public static readonly DependencyProperty CanDeleteSuggestionsProperty =
        DependencyProperty.Register(nameof(CanDeleteSuggestions), typeof(bool), typeof(AutoCompleteControl), new PropertyMetadata(default(bool)));

    private ListBox listBox;
    private AutoClosePopupWrapper popup;
    
    /// <summary>
    /// Holds only the newest filter run's source; each new text cancels the one before.
    /// </summary>
    private CancellationTokenSource filtertingCts;

    public IFilteringBehavior FilteringBehavior { get; set; }

    protected abstract bool TrySelectItem(object item);

    public IEnumerable ItemsSource
    {
        get => (IEnumerable)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public bool CanDeleteSuggestions
    {
        get => (bool)GetValue(CanDeleteSuggestionsProperty);
        set => SetValue(CanDeleteSuggestionsProperty, value);
    }
    
    /// <summary>
    /// A click inside a ListBoxItem picks that item before other handlers see it, unless the click
    /// is on or inside a Button, which is left alone.
    /// </summary>
    protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
    {
        if (popup.IsOpen)
        {
            var item = e.OriginalSource as Visual;

            if (item != null)
            {
                var button = item.FindParent<Button>();

                if (button == null)
                {
                    var listViewItem = item.FindParent<ListBoxItem>();

                    if (listViewItem != null)
                    {
                        listBox.SelectedItem = listViewItem.DataContext;

                        SelectItem();
                        e.Handled = true;
                    }
                }
            }
        }
    }

    public bool IsDropDownOpen => popup?.IsOpen ?? false;

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        InitListBox();
        InitAutoClosePopup();
    }

    private void InitListBox()
    {
        listBox = (ListBox)GetTemplateChild("PART_ListBox");
    }

    private void InitAutoClosePopup()
    {
        var popupControl = (Popup)GetTemplateChild("PART_Popup");
        popup = new AutoClosePopupWrapper(popupControl, this, true);
    }

    protected void OnTextInput(object sender, string text)
    {
        // Null or empty text closes the drop-down instead of filtering.
        if (string.IsNullOrEmpty(text))
        {
            CloseDropDown();
            return;
        }

        Populate(text);
    }

    private void Populate(string text)
    {
        // A disabled control never filters or opens the popup.
        if (IsEnabled)
        {
            PopulateAsync(text).Forget(ErrorHandler.DoNothing);
        }
    }

    private async Task PopulateAsync(string text)
    {
        if (FilteringBehavior != null)
        {
            try
            {
                // Cancelling first lets an older, slower run stop. Its OperationCanceledException
                // is swallowed by that run's own catch, so only the latest run touches the list.
                filtertingCts?.Cancel();
                filtertingCts = new();

                await FilteringBehavior.FilterItems(text, filtertingCts.Token);
                
                // After CloseDropDown the index is -1, so the first result gets selected and
                // scrolled into view.
                if (listBox.SelectedIndex < 0)
                {
                    listBox.SelectedIndex = 0;
                    listBox.ScrollIntoView(listBox.SelectedItem);
                }

                if (listBox.Items.Count > 0)
                {
                    // Only a freshly opened popup is reset to the first item. An already open one
                    // keeps the user's current selection.
                    if (!popup.IsOpen)
                    {
                        listBox.SelectedIndex = 0;
                        popup.IsOpen = true;
                    }
                }
                else
                {
                    CloseDropDown();
                }
            }
            catch (OperationCanceledException)
            {
            }
        }
    }

    protected override void OnPreviewKeyDown(KeyEventArgs e)
    {
        base.OnPreviewKeyDown(e);

        var handled = false;
        switch (e.Key)
        {
            // Tab and Enter are marked handled only when TrySelectItem returns true; otherwise the
            // key keeps its normal effect.
            case Key.Tab:
            case Key.Enter:
                handled = SelectItem();
                break;
            case Key.Escape:
                if (popup.IsOpen)
                {
                    CloseDropDown();
                    handled = true;
                }

                break;
            // Up and Down are always handled, even while the popup is closed.
            case Key.Down:
                NavigateToNextItem();
                handled = true;

                break;
            case Key.Up:
                NavigateToPreviousItem();
                handled = true;

                break;
        }

        e.Handled = handled;
    }

    private void NavigateToPreviousItem()
    {
        // Clamped at zero. From index 0 or from -1 (nothing selected), Up gives Max(0, -1) or
        // Max(0, -2), both 0.
        listBox.SelectedIndex = Max(0, listBox.SelectedIndex - 1);
        listBox.ScrollIntoView(listBox.SelectedItem);
    }

    private void NavigateToNextItem()
    {
        // With 5 items at index 4, Min(4, 5) keeps 4. With no items, Min(-1, …) gives -1, which
        // clears the selection.
        listBox.SelectedIndex = Min(listBox.Items.Count - 1, listBox.SelectedIndex + 1);
        listBox.ScrollIntoView(listBox.SelectedItem);
    }

    private bool SelectItem()
    {
        // Read before closing, because CloseDropDown sets SelectedIndex to -1 and the item would
        // be lost.
        var selectedItem = listBox.SelectedItem;
        CloseDropDown();

        return TrySelectItem(selectedItem);
    }

    private void CloseDropDown()
    {
        popup.IsOpen = false;
        // Resetting to -1 lets the next PopulateAsync select the first result again.
        listBox.SelectedIndex = -1;
    }

    /// <summary>
    /// These answers go to the popup wrapper, which gets this control as owner. Mouse-down does not
    /// close the popup, while mouse-up and a focus change do.
    /// </summary>
    public bool ShouldCloseOnMouseButtonDown(UIElement eventOriginalSource) => false;

    public bool ShouldCloseOnMouseButtonUp(UIElement eventOriginalSource) => true;

    public bool ShouldCloseOnKeyboardFocusWithinChanged(UIElement eventOriginalSource) => true;

    public bool ShouldRecaptureMouse(DependencyObject eventOriginalSource) => false;
}
