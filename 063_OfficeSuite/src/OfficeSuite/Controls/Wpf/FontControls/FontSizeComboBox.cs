/*
 * Provides an editable font-size combo box that keeps a nullable SelectedFontSize in step with its
 * list items and its typed text, and applies or reverts each edit as a unit. When keyboard focus
 * arrives, the current size is recorded as a baseline. Typing, selection changes and hover
 * selection in the open drop-down then set hasChanges. Commit parses the text with the invariant
 * culture and pushes it into SelectedFontSize, and Cancel restores the baseline. The
 * SelectedFontSize callback writes selection and text back with the SelectionChanged handler
 * detached. Increment and decrement step through the sorted item sizes, by ones below them and by
 * tens above them, capped at 120.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using QuareFen;

namespace OfficeSuite.Controls.Wpf.FontControls
{
    /// <summary>
    /// Items are expected to be ComboBoxItem objects whose Content is a string.
    /// ItemToFontSizeConverter and the SelectedFontSize callback cast them that way, and any other
    /// item or content type makes the cast throw.
    /// </summary>
    public class FontSizeComboBox : ComboBox
    {
        /// <summary>
        /// Attached to ComboBoxItems. Setting it to true on an item whose logical Parent is this
        /// combo box, while the drop-down is open, selects that item, so the selection follows the
        /// hovered item. Setting it to false does nothing.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverComboBoxItemProperty =
            DependencyProperty.RegisterAttached(
                "IsMouseOverComboBoxItem",
                typeof(bool),
                typeof(FontSizeComboBox),
                new PropertyMetadata(false, OnIsMouseOverComboBoxItemPropertyChanged));

        /// <summary>
        /// Null means no size. As with any dependency property, the change callback runs only when
        /// the new value differs from the old one.
        /// </summary>
        public static readonly DependencyProperty SelectedFontSizeProperty =
            DependencyProperty.Register(
                "SelectedFontSize",
                typeof(float?),
                typeof(FontSizeComboBox),
                new PropertyMetadata(null, OnSelectedFontSizePropertyChanged));

        public static bool GetIsMouseOverComboBoxItem(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsMouseOverComboBoxItemProperty);
        }

        public static void SetIsMouseOverComboBoxItem(DependencyObject obj, bool value)
        {
            obj.SetValue(IsMouseOverComboBoxItemProperty, value);
        }

        private static void OnIsMouseOverComboBoxItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                var item = d as ComboBoxItem;
                if (item != null)
                {
                    var parent = item.Parent as FontSizeComboBox;
                    // The IsDropDownOpen check keeps an item that receives the flag while the list
                    // is closed from changing the selection.
                    if (parent != null && parent.IsDropDownOpen)
                    {
                        parent.SelectedItem = item;
                    }
                }
            }
        }

        public float? SelectedFontSize
        {
            get => (float?)GetValue(SelectedFontSizeProperty);
            set => SetValue(SelectedFontSizeProperty, value);
        }

        private static void OnSelectedFontSizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = d as FontSizeComboBox;
            if (box != null)
            {
                try
                {
                    // The handler is detached so the SelectedItem writes below do not re-enter
                    // FontSizeComboBox_SelectionChanged, which would assign SelectedFontSize again
                    // and recompute hasChanges. The finally block reattaches it even if a step
                    // throws.
                    box.SelectionChanged -= box.FontSizeComboBox_SelectionChanged;
                    if (e.NewValue != null)
                    {
                        var newFontSize = (float)e.NewValue;
                        var changed = false;
                        foreach (ComboBoxItem boxItem in box.Items)
                        {
                            var boxItemFontSize = box.ItemToFontSizeConverter(boxItem);
                            // Items are matched with DoubleUtil.AreClose rather than ==, so a
                            // float that is close to an item's size still selects that item.
                            if (boxItemFontSize != null && DoubleUtil.AreClose(boxItemFontSize.Value, newFontSize))
                            {
                                if (box.SelectedItem != boxItem)
                                {
                                    box.SelectedItem = boxItem;
                                    box.Text = boxItemFontSize.ToString();
                                    changed = true;
                                }
                            }
                        }

                        // changed is also false when the matching item was already selected. In
                        // that case, and when no item matches, only the text is written, as a
                        // whole number: 13.6 becomes "14".
                        if (!changed)
                        {
                            box.Text = string.Format(fontSizeFormat, e.NewValue);
                        }
                    }
                    else
                    {
                        box.SelectedItem = null;
                        box.Text = string.Empty;
                    }

                    // This event is raised for every effective change, whether the change comes
                    // from Commit, Cancel or a selection change.
                    box.RaiseSelectedFontSizeChanged();
                }
                finally
                {
                    box.SelectionChanged += box.FontSizeComboBox_SelectionChanged;
                }
            }
        }

        /// <summary>
        /// Leaving the open popup reverts pending changes, such as a size picked by hovering, to
        /// the baseline.
        /// </summary>
        private void Popup_MouseLeave(object sender, MouseEventArgs e)
        {
            if (IsDropDownOpen)
            {
                Cancel();
            }
        }

        /// <summary>
        /// The constructor also attaches FontSizeComboBox_PreviewKeyDown, which calls the same
        /// HandleKeyDown.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            HandleKeyDown(e);
        }

        /// <summary>
        /// This format renders whole numbers only: 11 gives "11" and 10.4 gives "10".
        /// </summary>
        private const string fontSizeFormat = "{0:0}";

        /// <summary>
        /// Will be called when the effective selection is commited
        /// </summary>
        public event EventHandler<EventArgs> SelectionCommited;

        /// <summary>
        /// Will be called when selected font size is changed
        /// </summary>
        public event EventHandler<EventArgs> SelectedFontSizeChanged;

        /// <summary>
        /// Will be called when the selection is finished and focus is transfered
        /// to an element outside of the control
        /// </summary>
        public event EventHandler<EventArgs> FontSelectionCompleted;

        private void RaiseSelectionCommited()
        {
            SelectionCommited?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseSelectedFontSizeChanged()
        {
            SelectedFontSizeChanged?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseFontSelectionCompleted()
        {
            FontSelectionCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Set by any text change, and by a selection that differs from the baseline. Cleared by
        /// Commit, Cancel and focus entry, and read by both of them to decide whether there is
        /// anything to apply or revert.
        /// </summary>
        private bool hasChanges;
        /// <summary>
        /// The baseline that Cancel restores. It is set on focus entry and on each Commit.
        /// </summary>
        private float? initialFontSize;
        /// <summary>
        /// Kept so Unloaded detaches from the same window the Loaded handler attached to.
        /// </summary>
        private Window subscribedWindow;

        public FontSizeComboBox()
        {
            GotKeyboardFocus += FontSizeComboBox_GotKeyboardFocus;
            LostKeyboardFocus += FontSizeComboBox_LostKeyboardFocus;
            SelectionChanged += FontSizeComboBox_SelectionChanged;
            PreviewKeyDown += FontSizeComboBox_PreviewKeyDown;
            Loaded += FontSizeComboBox_Loaded;
            Unloaded += FontSizeComboBox_Unloaded;
            DropDownClosed += FontSizeComboBox_DropDownClosed;

            // TextChanged is a routed event raised by the editable text box in the template.
            // AddHandler catches it here as it bubbles up to the combo box.
            AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(OnTextChanged));
        }

        private void FontSizeComboBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // LostKeyboardFocus also fires when focus moves between parts of the control. The
            // IsKeyboardFocusWithin check commits only when focus has left the control entirely.
            if (!IsKeyboardFocusWithin)
            {
                Commit();
            }
        }

        public override void OnApplyTemplate()
        {
            // Detaching before attaching keeps a single MouseLeave subscription when the template
            // is applied more than once.
            var popup = GetTemplateChild("PART_Popup") as Popup;
            var uiElement = popup as UIElement;
            uiElement.MouseLeave -= Popup_MouseLeave;
            uiElement.MouseLeave += Popup_MouseLeave;
            base.OnApplyTemplate();
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Programmatic text writes count as changes too, including those made by Cancel,
            // Increment and the SelectedFontSize callback.
            hasChanges = true;
        }

        private void FontSizeComboBox_DropDownClosed(object sender, EventArgs e)
        {
            Commit();
        }

        private void FontSizeComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again after the control is reparented. The remove-then-add keeps one
            // Deactivated subscription.
            var window = Window.GetWindow(this);
            if (window != null)
            {
                window.Deactivated -= Window_Deactivated;
                window.Deactivated += Window_Deactivated;
                subscribedWindow = window;
            }
        }

        private void FontSizeComboBox_Unloaded(object sender, RoutedEventArgs e)
        {
            if (subscribedWindow != null)
            {
                subscribedWindow.Deactivated -= Window_Deactivated;
                subscribedWindow = null;
            }
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            Cancel();
        }

        /// <summary>
        /// Text "12.5" becomes the size 12.5, and it is stored both as the new baseline and as
        /// SelectedFontSize. Unparsable text such as "abc" clears the text and sets
        /// SelectedFontSize to null. FontSelectionCompleted is raised even when nothing changed.
        /// </summary>
        private void Commit()
        {
            if (hasChanges)
            {
                hasChanges = false;
                var value = TextToFontSize(Text);
                if (value == null)
                    Text = string.Empty;
                initialFontSize = value;
                SelectedFontSize = value;
                RaiseSelectionCommited();
            }
            RaiseFontSelectionCompleted();
        }

        /// <summary>
        /// The text is rebuilt with the invariant culture, so a baseline of 10.5 is shown as
        /// "10.5", not in whole-number format.
        /// </summary>
        private void Cancel()
        {
            if (hasChanges)
            {
                SelectedFontSize = initialFontSize;
                Text = FontSizeToStringConverter(initialFontSize);
                hasChanges = false;
            }
        }

        /// <summary>
        /// Escape is marked handled only when there are changes to revert. Return always commits
        /// and is marked handled. Up and Down open a closed list, and once the list is open they
        /// are left unhandled for the normal item navigation.
        /// </summary>
        private void HandleKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Escape || e.Key == Key.Return)
            {
                if (e.Key == Key.Escape && hasChanges)
                {
                    Cancel();
                    e.Handled = true;
                    RaiseFontSelectionCompleted();
                }
                if (e.Key == Key.Return)
                {
                    Commit();
                    e.Handled = true;
                }
                // Closing the drop-down raises DropDownClosed, which runs Commit.
                if (IsDropDownOpen)
                {
                    IsDropDownOpen = false;
                    return;
                }
            }
            else if (e.Key == Key.Tab)
            {
                MoveFocus();
                e.Handled = true;
                return;
            }
            else if (e.Key == Key.Up || e.Key == Key.Down)
            {
                if (!IsDropDownOpen)
                {
                    IsDropDownOpen = true;
                    e.Handled = true;
                }
            }
        }

        private void MoveFocus()
        {
            // Holding either Shift key moves focus to the left neighbour. Otherwise focus moves to
            // the right.
            MoveFocus(new TraversalRequest(Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) ? FocusNavigationDirection.Left : FocusNavigationDirection.Right));
        }

        private void FontSizeComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            HandleKeyDown(e);
        }

        private void FontSizeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The callback triggered by this assignment writes Text, and that sets hasChanges
            // through OnTextChanged. The next line runs afterwards and overrides the flag with the
            // comparison against the baseline.
            SelectedFontSize = ItemToFontSizeConverter(this.SelectedItem);
            this.hasChanges = initialFontSize != SelectedFontSize;
        }

        private void FontSizeComboBox_GotKeyboardFocus(object sender, RoutedEventArgs e)
        {
            // The baseline is taken from the text rather than from SelectedFontSize.
            initialFontSize = TextToFontSize(Text);
            hasChanges = false;
        }

        private float? TextToFontSize(string stringValue)
        {
            float result;
            // NumberStyles.Float accepts surrounding spaces, a sign, a decimal point and an
            // exponent, but no thousands separator. With the invariant culture, "12.5" parses
            // while "12,5" returns null.
            if (float.TryParse(stringValue, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            return null;
        }

        private float? ItemToFontSizeConverter(object obj)
        {
            if (obj == null)
                return null;
            // Content that is not a string makes this cast throw, and a non-ComboBoxItem makes the
            // access throw.
            var content = (string)(obj as ComboBoxItem).Content;
            return TextToFontSize(content);
        }

        private string FontSizeToStringConverter(float? value)
        {
            if (value == null)
                return string.Empty;
            return value.Value.ToString(CultureInfo.InvariantCulture);
        }

        public void IncrementFontSize()
        {
            var value = TextToFontSize(Text);
            if (value != null)
            {
                // A text value of 120 or more is left unchanged. Non-numeric text is also ignored.
                if (value.Value < maxValue)
                {
                    var nextValue = IncrementCalculateNextValue(value.Value);
                    // Setting Text marks hasChanges, so the Commit below parses the new value and
                    // applies it.
                    Text = string.Format(fontSizeFormat, nextValue);
                    Commit();
                }
            }
        }

        public void DecrementFontSize()
        {
            var value = TextToFontSize(Text);
            if (value != null)
            {
                // A value of 1 or less is left unchanged.
                if (value.Value > minValue)
                {
                    var nextValue = DecrementCalculateNextValue(value.Value);
                    Text = string.Format(fontSizeFormat, nextValue);
                    Commit();
                }
            }
        }

        /// <summary>
        /// minValue and maxValue bound the results of decrement and increment. The step constants
        /// apply only below the smallest item size and above the largest.
        /// </summary>
        private const float minValue = 1;
        private const float maxValue = 120;
        private const int stepAboveHighestValue = 10;
        private const int stepBelowLowestValue = 1;
        /// <summary>
        /// A cache of the sorted positive item sizes, filled by GetValues.
        /// </summary>
        private List<float> values;

        private float IncrementCalculateNextValue(float currentValue)
        {
            // between minimum value and maximum value we have only font sizes from the combo box 
            float nextValue;
            // Within the item range, the result is always an item size. With items 8, 10 and 12, a
            // current value of 9 gives 10, and 10 gives 12. The strict upper bound guarantees that
            // index + 1 exists.
            if ((currentValue >= GetValues().Min()) && (currentValue < GetValues().Max()))
            {
                var itemIndex = GetValues().BinarySearch(currentValue);
                if (itemIndex >= 0)
                    nextValue = GetValues()[itemIndex + 1];
                else
                {
                    // The bitwise complement of a negative BinarySearch result is the index of the
                    // first larger item, which is the next size.
                    itemIndex = ~itemIndex;
                    nextValue = GetValues()[itemIndex];
                }
            }
            // below the minimum font size we have only intgers and we increment the values with 1
            else if (currentValue < GetValues().Min())
            {
                // With a step of 1, 5 becomes 6 and 5.3 becomes 6. The result is then clamped to
                // the smallest item size, so with 8 as the smallest item, 7.5 becomes 8.
                if (currentValue % stepBelowLowestValue == 0)
                    nextValue = currentValue + stepBelowLowestValue;
                else
                    nextValue = currentValue + stepBelowLowestValue - (currentValue % stepBelowLowestValue);

                if (nextValue > GetValues().Min())
                    nextValue = GetValues().Min();
            }
            // the values greater than the maximum font size is incremented with 10
            else
            {
                // Above the largest item, a value rounds up to the next multiple of 10. With 72 as
                // the largest item, 72 becomes 80 and 80 becomes 90, while 115 is capped at
                // maxValue and becomes 120.
                if (currentValue % stepAboveHighestValue == 0)
                    nextValue = currentValue + stepAboveHighestValue;
                else
                    nextValue = currentValue + stepAboveHighestValue - (currentValue % stepAboveHighestValue);

                if (nextValue > maxValue)
                    nextValue = maxValue;
            }

            return nextValue;
        }

        private float DecrementCalculateNextValue(float currentValue)
        {
            // between minimum and maximum values we have only font sizes from the combo box
            float nextValue;
            // The strict lower bound guarantees a smaller item exists. With items 8, 10 and 12, a
            // current value of 12 gives 10, and 11 gives 10.
            if ((currentValue > GetValues().Min()) && (currentValue <= GetValues().Max()))
            {
                var itemIndex = GetValues().BinarySearch(currentValue);
                if (itemIndex >= 0)
                    nextValue = GetValues()[itemIndex - 1];
                else
                {
                    itemIndex = ~itemIndex;
                    // The complement gives the first larger item, so the item just before it is
                    // the next smaller size.
                    nextValue = GetValues()[itemIndex - 1];
                }
            }
            // below the minimum accepted font size we have only the intgers and we decrement the values with 1
            else if (currentValue <= GetValues().Min())
            {
                // A value at or below the smallest item steps down by 1: 8 becomes 7 and 7.5
                // becomes 7. It never goes below minValue.
                if (currentValue % stepBelowLowestValue == 0f)
                    nextValue = currentValue - stepBelowLowestValue;
                else
                    nextValue = currentValue - (currentValue % stepBelowLowestValue);

                if (nextValue < minValue)
                    nextValue = minValue;
            }
            // values greater than the maximum font size are decremented with a step of 10
            else
            {
                // Above the largest item, 85 becomes 80 and 150 becomes 140. A result below the
                // largest item is raised to it, so with 72 as the largest item, 80 becomes 72.
                if (currentValue % stepAboveHighestValue == 0)
                    nextValue = currentValue - stepAboveHighestValue;
                else
                    nextValue = currentValue - (currentValue % stepAboveHighestValue);

                if (nextValue < GetValues().Max())
                    nextValue = GetValues().Max();
            }
            return nextValue;
        }

        private List<float> GetValues()
        {
            if (values == null)
            {
                // Items whose text is not a positive number are dropped. The remaining sizes are
                // sorted ascending, as BinarySearch requires. The list is built only on the first
                // call, so items added later are not included. If no item holds a positive size,
                // the Min and Max calls in the step methods throw.
                values = Items.Cast<ComboBoxItem>().
                    Select(x => ItemToFontSizeConverter(x) ?? 0).
                    Where(x => x > 0).
                    OrderBy(x => x).
                    ToList();
            }
            return values;
        }
    }
}
