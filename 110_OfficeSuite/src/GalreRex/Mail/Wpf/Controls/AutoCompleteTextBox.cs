/*
 * Turns free text typed or pasted into a Telerik autocomplete box into separate items raised
 * through CustomItemAdded. Typed text is committed when Enter, Tab, comma or the Oem1 key is
 * pressed, or when keyboard focus leaves for somewhere outside the suggestion list. Pasted Unicode
 * text is scanned for email addresses, and each one is raised as its own item. After each commit
 * SearchText is cleared. The focus checks use the suggestion list taken from the template, so
 * OnApplyTemplate must have run before they can work.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using OfficeSuite.Organizer.Wpf.Events;
using Telerik.Windows.Controls;

namespace GalreRex.Mail.Wpf.Controls
{
    public class AutoCompleteTextBox : RadAutoCompleteBox
    {
        public event EventHandler<CustomItemAddedEventArgs> CustomItemAdded;

        private RadListBox suggestionsDropDown;

        public AutoCompleteTextBox()
        {
            KeyDown += OnKeyDown;
            PreviewLostKeyboardFocus += AutoCompleteTextBox_PreviewLostKeyboardFocus;
            LostKeyboardFocus += ComposeAddressBoxTextBox_LostKeyboardFocus;
            DataObject.AddPastingHandler(this, ExecutePaste);
        }

        /// <summary>
        /// Fires after the preview handler for the same focus change; if that handler already
        /// committed the text, SearchText is empty here and nothing is raised twice. This handler
        /// only acts when focus moved to no element at all.
        /// </summary>
        private void ComposeAddressBoxTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.NewFocus == null && !string.IsNullOrEmpty(SearchText))
            {
                OnCustomItemAdded(new CustomItemAddedEventArgs(SearchText));
                SearchText = string.Empty;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Cached for IsRadListBoxItem, which compares focus targets against this list on every
            // focus change.
            suggestionsDropDown = GetRequiredTemplateChild<RadListBox>("PART_ListBox");
        }

        private void AutoCompleteTextBox_PreviewLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (ShouldAddItem(e) && !string.IsNullOrEmpty(SearchText))
            {
                OnCustomItemAdded(new CustomItemAddedEventArgs(SearchText));
                SearchText = string.Empty;
            }
        }

        /// <summary>
        /// Returns false when focus moves into or out of the suggestion list, so clicking a
        /// suggestion does not also commit the half-typed text as a custom item.
        /// </summary>
        private bool ShouldAddItem(KeyboardFocusChangedEventArgs e)
        {
            if (IsRadListBoxItem(e.OldFocus) || IsRadListBoxItem(e.NewFocus))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An element counts as part of the list when its item container inside suggestionsDropDown
        /// is a RadListBoxItem, or when it is the list's own ScrollViewer, as when the scrollbar
        /// area takes focus.
        /// </summary>
        private bool IsRadListBoxItem(object focus)
        {
            var focusedElement = focus as DependencyObject;
            var isRadListBoxItem = focusedElement != null && ItemsControl.ContainerFromElement(suggestionsDropDown, focusedElement) is RadListBoxItem;

            if (!isRadListBoxItem)
            {
                var scrollViewer = suggestionsDropDown.FindChildByType<System.Windows.Controls.ScrollViewer>();
                isRadListBoxItem = focus == scrollViewer;
            }

            return isRadListBoxItem;
        }

        private T GetRequiredTemplateChild<T>(string childName)
            where T : DependencyObject
        {
            return (T) GetTemplateChild(childName);
        }

        #region Paste operations

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (!string.IsNullOrEmpty(SearchText))
            {
                if (e.Key == Key.Return || e.Key == Key.Oem1 || e.Key == Key.Tab || e.Key == Key.OemComma)
                {
                    e.Handled = true;

                    if (!string.IsNullOrEmpty(SearchText))
                    {
                        OnCustomItemAdded(new CustomItemAddedEventArgs(SearchText));
                        SearchText = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// The normal paste goes ahead when there is no Unicode text or it is only whitespace. Any
        /// other paste is cancelled, even if no address matched, so text without an address is
        /// dropped.
        /// </summary>
        private void ExecutePaste(object sender, DataObjectPastingEventArgs e)
        {
            if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
            {
                return;
            }

            var pastedText = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;

            if (!string.IsNullOrWhiteSpace(pastedText))
            {
                var matchingMails = MailExtracter.Extract(pastedText);

                foreach (var mail in matchingMails)
                {
                    if (!string.IsNullOrEmpty(mail))
                    {
                        OnCustomItemAdded(new CustomItemAddedEventArgs(mail));
                    }
                }
                
                e.CancelCommand();
            }
        }

        private static class MailExtracter
        {
            public static string[] Extract(string text)
            {
                var regex = new Regex(@"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*", RegexOptions.IgnoreCase);
                var matchCollection = regex.Matches(text);

                var matches = new string[matchCollection.Count];

                for (int i = 0; i < matchCollection.Count; i++)
                {
                    matches[i] = matchCollection[i].Value;
                }

                return matches;
            }
        }

        #endregion

        protected virtual void OnCustomItemAdded(CustomItemAddedEventArgs e)
        {
            CustomItemAdded?.Invoke(this, e);
        }
    }
}
