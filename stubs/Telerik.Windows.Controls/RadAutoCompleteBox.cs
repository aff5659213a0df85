// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): the auto-complete box that the suite's address boxes
// derive from, with its filtering contracts (Telerik.Windows.Controls.Primitives); only the members the suite calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Telerik.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls.Primitives
{
    public enum AutoCompleteSelectionMode
    {
        Single,
        Multiple
    }

    /// <summary>
    /// Finds the items that match the typed text.
    /// </summary>
    public interface IFilteringBehavior
    {
        IEnumerable<object> FindMatchingItems(string searchText, IList items, IEnumerable<object> escapedItems, string textSearchPath,
            TextSearchMode textSearchMode);
    }

    /// <summary>
    /// A filtering behavior that hands its matches over later, through ItemsFound.
    /// </summary>
    public interface IAsyncItemSearch
    {
        event EventHandler<AsyncItemSearchEventArgs> ItemsFound;

        void FindItems(Predicate<object> match);
    }

    public class AsyncItemSearchEventArgs : EventArgs
    {
        public AsyncItemSearchEventArgs(IEnumerable<object> items)
        {
            Items = items;
        }

        public IEnumerable<object> Items { get; }
    }

    public interface IValueRetriever
    {
        object GetValue(object item);
    }
}

namespace Telerik.Windows.Controls
{
    public enum TextSearchMode
    {
        StartsWith,
        Contains
    }

    /// <summary>
    /// The container of one chosen item of a RadAutoCompleteBox.
    /// </summary>
    public class RadAutoCompleteBoxItem : ContentControl
    {
    }

    /// <summary>
    /// A text box whose typed text (SearchText) filters the items into a drop-down list (PART_ListBox); choosing one
    /// there (click, or Enter and Tab on the highlighted one) adds it to SelectedItems (SelectionMode Multiple, shown
    /// before the text as RadAutoCompleteBoxItems; Backspace in an empty text removes the last) or makes it the
    /// SelectedItem (Single). Without a FilteringBehavior an item matches when its TextSearchPath value (or its text)
    /// starts with or contains the typed text, as TextSearchMode says, ignoring case, and is not chosen yet. A
    /// FilteringBehavior finds the matches itself; one that searches asynchronously (IAsyncItemSearch) hands them over
    /// later through its ItemsFound, which fills the list.
    /// </summary>
    public class RadAutoCompleteBox : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            nameof(ItemsSource), typeof(IEnumerable), typeof(RadAutoCompleteBox), new PropertyMetadata(null));

        public static readonly DependencyProperty SearchTextProperty = DependencyProperty.Register(
            nameof(SearchText), typeof(string), typeof(RadAutoCompleteBox),
            new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSearchTextChanged));

        public static readonly DependencyProperty SelectedItemsProperty = DependencyProperty.Register(
            nameof(SelectedItems), typeof(IList), typeof(RadAutoCompleteBox), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            nameof(SelectedItem), typeof(object), typeof(RadAutoCompleteBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(
            nameof(SelectionMode), typeof(AutoCompleteSelectionMode), typeof(RadAutoCompleteBox),
            new PropertyMetadata(AutoCompleteSelectionMode.Multiple));

        public static readonly DependencyProperty FilteringBehaviorProperty = DependencyProperty.Register(
            nameof(FilteringBehavior), typeof(IFilteringBehavior), typeof(RadAutoCompleteBox),
            new PropertyMetadata(null, OnFilteringBehaviorChanged));

        public static readonly DependencyProperty TextSearchPathProperty = DependencyProperty.Register(
            nameof(TextSearchPath), typeof(string), typeof(RadAutoCompleteBox), new PropertyMetadata(null));

        public static readonly DependencyProperty TextSearchModeProperty = DependencyProperty.Register(
            nameof(TextSearchMode), typeof(TextSearchMode), typeof(RadAutoCompleteBox), new PropertyMetadata(TextSearchMode.StartsWith));

        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register(
            nameof(DisplayMemberPath), typeof(string), typeof(RadAutoCompleteBox), new PropertyMetadata(null));

        public static readonly DependencyProperty FilteredItemsProperty = DependencyProperty.Register(
            nameof(FilteredItems), typeof(IEnumerable), typeof(RadAutoCompleteBox), new PropertyMetadata(null));

        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            nameof(IsDropDownOpen), typeof(bool), typeof(RadAutoCompleteBox), new PropertyMetadata(false));

        private ListBox listBox;

        public RadAutoCompleteBox()
        {
            SelectedItems = new ObservableCollection<object>();
            Template = CreateTemplate();
        }

        public event EventHandler SearchTextChanged;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string SearchText
        {
            get => (string)GetValue(SearchTextProperty);
            set => SetValue(SearchTextProperty, value);
        }

        public IList SelectedItems
        {
            get => (IList)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public AutoCompleteSelectionMode SelectionMode
        {
            get => (AutoCompleteSelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public IFilteringBehavior FilteringBehavior
        {
            get => (IFilteringBehavior)GetValue(FilteringBehaviorProperty);
            set => SetValue(FilteringBehaviorProperty, value);
        }

        public string TextSearchPath
        {
            get => (string)GetValue(TextSearchPathProperty);
            set => SetValue(TextSearchPathProperty, value);
        }

        public TextSearchMode TextSearchMode
        {
            get => (TextSearchMode)GetValue(TextSearchModeProperty);
            set => SetValue(TextSearchModeProperty, value);
        }

        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }

        /// <summary>
        /// The items that match the typed text, which the drop-down lists.
        /// </summary>
        public IEnumerable FilteredItems
        {
            get => (IEnumerable)GetValue(FilteredItemsProperty);
            private set => SetValue(FilteredItemsProperty, value);
        }

        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (listBox != null)
            {
                listBox.PreviewMouseLeftButtonUp -= ListBox_PreviewMouseLeftButtonUp;
            }

            listBox = (ListBox)GetTemplateChild("PART_ListBox");
            if (listBox != null)
            {
                listBox.PreviewMouseLeftButtonUp += ListBox_PreviewMouseLeftButtonUp;
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            bool open = IsDropDownOpen && listBox != null && listBox.Items.Count > 0;
            switch (e.Key)
            {
                case Key.Down when open:
                    listBox.SelectedIndex = Math.Min(listBox.Items.Count - 1, listBox.SelectedIndex + 1);
                    listBox.ScrollIntoView(listBox.SelectedItem);
                    e.Handled = true;
                    break;
                case Key.Up when open:
                    listBox.SelectedIndex = Math.Max(0, listBox.SelectedIndex - 1);
                    listBox.ScrollIntoView(listBox.SelectedItem);
                    e.Handled = true;
                    break;
                case Key.Enter when open && listBox.SelectedItem != null:
                case Key.Tab when open && listBox.SelectedItem != null:
                    Choose(listBox.SelectedItem);
                    e.Handled = true;
                    break;
                case Key.Escape when IsDropDownOpen:
                    IsDropDownOpen = false;
                    e.Handled = true;
                    break;
                case Key.Back when string.IsNullOrEmpty(SearchText) && SelectionMode == AutoCompleteSelectionMode.Multiple
                                   && SelectedItems?.Count > 0:
                    SelectedItems.RemoveAt(SelectedItems.Count - 1);
                    e.Handled = true;
                    break;
            }
        }

        private static void OnSearchTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (RadAutoCompleteBox)d;
            box.SearchTextChanged?.Invoke(box, EventArgs.Empty);
            box.Filter((string)e.NewValue ?? string.Empty);
        }

        private static void OnFilteringBehaviorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (RadAutoCompleteBox)d;
            if (e.OldValue is IAsyncItemSearch oldSearch)
            {
                oldSearch.ItemsFound -= box.AsyncSearch_ItemsFound;
            }

            if (e.NewValue is IAsyncItemSearch newSearch)
            {
                newSearch.ItemsFound += box.AsyncSearch_ItemsFound;
            }
        }

        private void Filter(string text)
        {
            IList items = ItemsSource as IList ?? ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            IEnumerable<object> chosen = SelectedItems?.Cast<object>().ToList() ?? new List<object>();
            IFilteringBehavior behavior = FilteringBehavior;
            IEnumerable<object> matches = behavior != null
                ? behavior.FindMatchingItems(text, items, chosen, TextSearchPath, TextSearchMode)
                : items.Cast<object>().Where(item => !chosen.Contains(item) && Matches(item, text));
            if (!(behavior is IAsyncItemSearch))
            {
                ShowMatches(text, matches);
            }
        }

        private bool Matches(object item, string text)
        {
            if (text.Length == 0)
            {
                return false;
            }

            string path = TextSearchPath;
            object value = string.IsNullOrEmpty(path) ? item : TypeDescriptor.GetProperties(item)[path]?.GetValue(item);
            string itemText = value?.ToString() ?? string.Empty;
            return TextSearchMode == TextSearchMode.Contains
                ? itemText.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0
                : itemText.StartsWith(text, StringComparison.CurrentCultureIgnoreCase);
        }

        private void AsyncSearch_ItemsFound(object sender, AsyncItemSearchEventArgs e)
        {
            Dispatcher.InvokeAsync(() => ShowMatches(SearchText ?? string.Empty, e.Items));
        }

        private void ShowMatches(string text, IEnumerable<object> matches)
        {
            List<object> list = matches?.ToList() ?? new List<object>();
            FilteredItems = list;
            IsDropDownOpen = text.Length > 0 && list.Count > 0;
            if (IsDropDownOpen && listBox != null)
            {
                listBox.SelectedIndex = 0;
            }
        }

        private void ListBox_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ItemsControl.ContainerFromElement(listBox, (DependencyObject)e.OriginalSource) is ListBoxItem container)
            {
                Choose(listBox.ItemContainerGenerator.ItemFromContainer(container));
                e.Handled = true;
            }
        }

        private void Choose(object item)
        {
            IsDropDownOpen = false;
            if (SelectionMode == AutoCompleteSelectionMode.Multiple)
            {
                SelectedItems?.Add(item);
                SearchText = string.Empty;
            }
            else
            {
                SelectedItem = item;
            }
        }

        /// <summary>
        /// The chosen items (Multiple), the text box and, below it, the drop-down list in a popup.
        /// </summary>
        private static ControlTemplate CreateTemplate()
        {
            var panel = new FrameworkElementFactory(typeof(WrapPanel));

            var chosen = new FrameworkElementFactory(typeof(ChosenItemsControl));
            chosen.SetValue(ItemsControl.ItemsSourceProperty, new TemplateBindingExtension(SelectedItemsProperty));
            chosen.SetValue(ItemsControl.DisplayMemberPathProperty, new TemplateBindingExtension(DisplayMemberPathProperty));
            panel.AppendChild(chosen);

            var textBox = new FrameworkElementFactory(typeof(RadWatermarkTextBox));
            textBox.SetValue(FrameworkElement.MinWidthProperty, 100d);
            textBox.SetBinding(TextBox.TextProperty, new Binding(nameof(SearchText))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
            });
            panel.AppendChild(textBox);

            var list = new FrameworkElementFactory(typeof(RadListBox), "PART_ListBox");
            list.SetValue(ItemsControl.ItemsSourceProperty, new TemplateBindingExtension(FilteredItemsProperty));
            list.SetValue(ItemsControl.DisplayMemberPathProperty, new TemplateBindingExtension(DisplayMemberPathProperty));
            list.SetValue(FrameworkElement.MaxHeightProperty, 240d);

            var popup = new FrameworkElementFactory(typeof(Popup));
            popup.SetBinding(Popup.IsOpenProperty, new Binding(nameof(IsDropDownOpen))
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Mode = BindingMode.TwoWay,
            });
            popup.SetValue(Popup.StaysOpenProperty, false);
            popup.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);
            popup.AppendChild(list);
            panel.AppendChild(popup);

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
            border.AppendChild(panel);

            return new ControlTemplate(typeof(RadAutoCompleteBox)) { VisualTree = border };
        }
    }

    /// <summary>
    /// The chosen items, each in a RadAutoCompleteBoxItem.
    /// </summary>
    internal class ChosenItemsControl : ItemsControl
    {
        public ChosenItemsControl()
        {
            ItemsPanel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
        }

        protected override DependencyObject GetContainerForItemOverride() => new RadAutoCompleteBoxItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is RadAutoCompleteBoxItem;
    }
}
