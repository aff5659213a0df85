/*
 * Turns typed or pasted text into recipient items through OnCustomItemAdded, in a box that allows
 * many selections. Typed text is committed when Enter, semicolon, comma or Tab is pressed, and
 * also when keyboard focus leaves, which both focus handlers check. Pasted text is split by
 * ExtractEmails. Every piece but the last is added as an item. The last piece is added only if
 * IsValidEmail accepts it; otherwise it is inserted into the inner search box at the caret.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Primitives;

using OfficeSuite.Organizer.Wpf.Events;

namespace OfficeSuite.Organizer.Wpf.Controls.EmailAutoComplete
{
    public class MultipleEmailAutoCompleteTextBox : EmailAutoCompleteTextBox
    {
        /// <summary>
        /// Registered as an attached property with a default of true, and read and written through
        /// the IsContentEnabled wrapper.
        /// </summary>
        public static readonly DependencyProperty IsContentEnabledProperty =
                DependencyProperty.RegisterAttached(nameof(IsContentEnabled), typeof(bool), typeof(MultipleEmailAutoCompleteTextBox), new PropertyMetadata(true));

        public bool IsContentEnabled
        {
            get => (bool)GetValue(IsContentEnabledProperty);
            set => SetValue(IsContentEnabledProperty, value);
        }

        public MultipleEmailAutoCompleteTextBox()
        {
            // these handler needs to be attached or else the editor looses focus when a suggestion is clicked
            PreviewLostKeyboardFocus += OnPreviewLostKeyboardFocus;
            LostKeyboardFocus += OnLostKeyboardFocus;
            KeyDown += OnKeyDown;
            // Set here so the focus handlers see Multiple and clear SearchText after a commit,
            // unless a caller changes the mode later.
            SelectionMode = AutoCompleteSelectionMode.Multiple;
        }

        protected override void ExecutePaste(object sender, DataObjectPastingEventArgs e)
        {
            // The base paste runs first. The command is cancelled below only when the clipboard
            // holds non-blank Unicode text.
            base.ExecutePaste(sender, e);

            // The "as string" cast gives null when there is no Unicode text, so such pastes are
            // left to the base behaviour.
            var rawValue = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;
            if (!string.IsNullOrWhiteSpace(rawValue))
            {
                var chunks = ExtractEmails(rawValue);
                // Cancelled so the raw text is not also inserted verbatim into the search box.
                e.CancelCommand();

                // With three pieces, pieces 0 and 1 are added here without checks, and piece 2 is
                // handled as the last item below.
                if (chunks.Length > 1)
                {
                    // if we paste many emails, add them as items
                    for (int i = 0; i < chunks.Length - 1; i++)
                    {
                        OnCustomItemAdded(new CustomItemAddedEventArgs(chunks[i]));
                    }
                }

                if (chunks.Length > 0)
                {
                    var lastItem = chunks[chunks.Length - 1];

                    // add the last item only if is a valid email address; otherwise inset in search text box
                    if (IsValidEmail(lastItem))
                    {
                        OnCustomItemAdded(new CustomItemAddedEventArgs(lastItem));
                    }
                    else
                    {
                        // If the template has no RadWatermarkTextBox yet, this returns null and an
                        // invalid last piece is dropped.
                        var searchTextBox = GetChildOfType<RadWatermarkTextBox>(this);
                        if (searchTextBox != null)
                        {
                            var caretIndex = searchTextBox.CaretIndex;
                            // Example: SearchText "ab" with the caret at 1 and lastItem "x" gives
                            // "axb", and the caret moves to 2, just after the pasted text.
                            SearchText = SearchText.Insert(caretIndex, lastItem);
                            searchTextBox.CaretIndex = caretIndex + lastItem.Length;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches depth-first in pre-order and returns the first descendant of type T. It never
        /// tests depObj itself, and it returns null when depObj is null or nothing matches.
        /// </summary>
        public static T GetChildOfType<T>(DependencyObject depObj)
            where T : DependencyObject
        {
            if (depObj == null)
            {
                return null;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                if (child is T result)
                {
                    return result;
                }

                var childOfChild = GetChildOfType<T>(child);
                if (childOfChild != null)
                {
                    return childOfChild;
                }
            }

            return null;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            // With empty text these keys are not handled here, so Tab still moves focus and Enter
            // behaves normally.
            if (!string.IsNullOrEmpty(SearchText))
            {
                // enter, the ';' character, comma or tab
                if (e.Key == Key.Return || e.Key == Key.Oem1 || e.Key == Key.Tab || e.Key == Key.OemComma)
                {
                    // Marked handled so the key does not type ';' or ',' into the box or move
                    // focus.
                    e.Handled = true;

                    if (!string.IsNullOrEmpty(SearchText))
                    {
                        OnCustomItemAdded(new CustomItemAddedEventArgs(SearchText));
                        SearchText = string.Empty;
                    }
                }
            }
        }

        private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Commits only when focus goes to no element at all; moves to another element are left
            // to the preview handler.
            if (e.NewFocus == null)
            {
                if (!string.IsNullOrEmpty(SearchText))
                {
                    OnCustomItemAdded(new CustomItemAddedEventArgs(SearchText));

                    if (SelectionMode == AutoCompleteSelectionMode.Multiple)
                    {
                        // only for multi-recipients we are clearing the text
                        SearchText = string.Empty;
                    }
                }
            }
        }

        private void OnPreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Runs before focus actually moves, so the text is committed while the control still
            // holds it; ShouldAddItem decides from the event arguments.
            if (ShouldAddItem(e))
            {
                if (!string.IsNullOrEmpty(SearchText))
                {
                    OnCustomItemAdded(new CustomItemAddedEventArgs(SearchText));

                    if (SelectionMode == AutoCompleteSelectionMode.Multiple)
                    {
                        // only for multi-recipients we are clearing the text
                        SearchText = string.Empty;
                    }
                }
            }
        }
    }
}
