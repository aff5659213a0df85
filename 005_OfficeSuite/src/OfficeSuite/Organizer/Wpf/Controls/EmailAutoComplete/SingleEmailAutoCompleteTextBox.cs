/*
 * A single-selection email autocomplete box that turns typed or pasted text into recipients by
 * raising events for its host. Separator keys (the Oem1 key, comma, Enter, Tab) and text changes
 * split the text on ',' and ';'. The first address stays as SearchText and the rest go out through
 * MultipleItemsAdded; a lone address is reported through the base OnCustomItemAdded. Delete on
 * blank text raises CurrentItemDeleted. Losing focus commits the text when the base ShouldAddItem
 * allows it.
 */
namespace OfficeSuite.Organizer.Wpf.Controls.EmailAutoComplete
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using OfficeSuite.Organizer.Wpf.Events;

    public class SingleEmailAutoCompleteTextBox : EmailAutoCompleteTextBox
    {
        public event EventHandler<EventArgs> InitialInputDone;
        public event EventHandler<NextItemAddedEventArgs> NextItemAdded;
        public event EventHandler<MultipleItemsAddedEventArgs> MultipleItemsAdded;
        public event EventHandler<CurrentItemDeletedEventArgs> CurrentItemDeleted;

        public SingleEmailAutoCompleteTextBox()
            :base()
        {
            this.Loaded += OnLoaded;
            this.LostKeyboardFocus += OnLostKeyboardFocus;
            this.KeyDown += OnKeyDown;
            this.PreviewKeyDown += OnPreviewKeyDown;
            SearchTextChanged += OnSearchTextChanged;
            SelectionMode = Telerik.Windows.Controls.Primitives.AutoCompleteSelectionMode.Single;
        }

        protected override void ExecutePaste(object sender, DataObjectPastingEventArgs e)
        {
            base.ExecutePaste(sender, e);

            // Non-blank pasted Unicode text replaces SearchText as a whole, and the paste command
            // is cancelled after the base handler has run.
            if (e.SourceDataObject.GetData(System.Windows.DataFormats.UnicodeText) is string text && !string.IsNullOrWhiteSpace(text))
            {
                SearchText = text;
                e.CancelCommand();
            }
        }

        private string TrimedSearchText => SearchText.IndexOfAny(new[] { ',', ';' }) >= 0 ? SearchText.Trim(new[] { ',', ';', ' ', '\t', '\r', '\n' }) : SearchText;

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Runs in the preview phase and marks the key handled, so a Delete on blank text
            // removes the current item instead of reaching the text box.
            if (string.IsNullOrWhiteSpace(SearchText) && e.Key == Key.Delete)
            {
                DeleteCurrentItem(new CurrentItemDeletedEventArgs());
                e.Handled = true;
            }
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Oem1 ||
                e.Key == Key.OemComma ||
                e.Key == Key.Return ||
                e.Key == Key.Tab)
            {
                var parsedEmails = GetParsedEmails();
                if (parsedEmails.Length > 1)
                {
                    SearchText = parsedEmails[0];
                    AddMultipleItems(new MultipleItemsAddedEventArgs(parsedEmails.Skip(1)));
                }
                else
                {
                    OnCustomItemAdded(new CustomItemAddedEventArgs(TrimedSearchText));
                    AddNextItem(new NextItemAddedEventArgs());
                }

                // InitialInputDone is raised only when text is still left after the commit.
                if (!string.IsNullOrEmpty(SearchText))
                {
                    InsertInitialInput(new EventArgs());
                }

                // Marking the key handled keeps the separator, Enter or Tab from reaching the text
                // box.
                e.Handled = true;
            }
        }

        private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (ShouldAddItem(e) && !string.IsNullOrEmpty(SearchText))
            {
                OnCustomItemAdded(new CustomItemAddedEventArgs(TrimedSearchText));
                // InitialInputDone is raised only when focus goes nowhere or leaves this control
                // entirely.
                if (e.NewFocus == null|| !IsKeyboardFocusWithin)
                {
                    InsertInitialInput(new EventArgs());
                }
            }
        }

        private void OnSearchTextChanged(object sender, EventArgs e)
        {
            // Applies the same split as the key path on every text change. A single entry is
            // reported as a custom item and the text is trimmed in place.
            var parsedEmails = GetParsedEmails();
            if (parsedEmails.Length > 1)
            {
                SearchText = parsedEmails[0];
                AddMultipleItems(new MultipleItemsAddedEventArgs(parsedEmails.Skip(1)));
            }
            else
            {
                OnCustomItemAdded(new CustomItemAddedEventArgs(TrimedSearchText));
                SearchText = TrimedSearchText;
            }
        }

        private void InsertInitialInput(EventArgs e)
        {
            InitialInputDone?.Invoke(this, e);
        }

        private void AddNextItem(NextItemAddedEventArgs e)
        {
            NextItemAdded?.Invoke(this, e);
        }

        private void AddMultipleItems(MultipleItemsAddedEventArgs e)
        {
            MultipleItemsAdded?.Invoke(this, e);
        }

        private void DeleteCurrentItem(CurrentItemDeletedEventArgs e)
        {
            CurrentItemDeleted?.Invoke(this, e);
        }

        private string[] GetParsedEmails()
        {
            // Splits on ',' and ';', trims each part and drops blank parts, so "a; ;b" gives ["a",
            // "b"] and blank text gives an empty array.
            return SearchText.Split(new[] { ',', ';' }).Select(x => x.Trim()).Where(x => !string.IsNullOrWhiteSpace(x)).ToArray();
        }
    }
}
