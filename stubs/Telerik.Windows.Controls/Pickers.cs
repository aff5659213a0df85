// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): the combo boxes and the colour picker with its selector
// and palettes that the suite derives from or looks for; only the members the suite calls.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Telerik.Windows
{
    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);
}

namespace Telerik.Windows.Controls
{
    public class RadComboBox : ComboBox
    {
    }

    public class RadComboBoxItem : ComboBoxItem
    {
    }

    /// <summary>
    /// A ribbon combo box that executes its Command with the chosen item when the selection changes: a combo box item's
    /// content (the text of a RadRibbonComboBoxItem), else the item itself.
    /// </summary>
    public class RadRibbonComboBox : RadComboBox
    {
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
            nameof(Command), typeof(ICommand), typeof(RadRibbonComboBox), new PropertyMetadata(null));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            object chosen = SelectedItem is ComboBoxItem item ? item.Content : SelectedItem;
            if (chosen != null && Command?.CanExecute(chosen) == true)
            {
                Command.Execute(chosen);
            }
        }
    }

    /// <summary>One palette of colour items.</summary>
    public class RadColorPaletteView : ListBox
    {
    }

    /// <summary>
    /// The drop-down of a colour picker: a "no colour" button named PaletteHeader above the palettes; choosing an item
    /// (or no colour) selects it.
    /// </summary>
    public class RadColorSelector : ContentControl
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            nameof(SelectedItem), typeof(object), typeof(RadColorSelector),
            new PropertyMetadata(null, (d, e) => ((RadColorSelector)d).SelectedItemChanged?.Invoke(d, EventArgs.Empty)));

        public RadColorSelector()
        {
            var panel = new StackPanel();
            var noColor = new RadButton { Name = "PaletteHeader" };
            noColor.Click += (sender, e) => Choose(AutomaticColor);
            panel.Children.Add(noColor);
            Content = panel;
        }

        internal event EventHandler SelectedItemChanged;

        /// <summary>Raised when the user picks an item.</summary>
        internal event EventHandler Chosen;

        public Color AutomaticColor { get; set; }

        public Color SelectedColor => SelectedItem is Color color ? color : ColorOf(SelectedItem) ?? AutomaticColor;

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        internal void AddPalette(IEnumerable items)
        {
            if (items == null)
            {
                return;
            }

            var palette = new RadColorPaletteView { ItemsSource = items };
            palette.SelectionChanged += (sender, e) =>
            {
                if (palette.SelectedItem != null && !Equals(palette.SelectedItem, SelectedItem))
                {
                    Choose(palette.SelectedItem);
                }
            };
            ((Panel)Content).Children.Add(palette);
        }

        /// <summary>The Color property of a palette item, if it has one.</summary>
        internal static Color? ColorOf(object item)
        {
            return item == null ? null : TypeDescriptor.GetProperties(item)["Color"]?.GetValue(item) as Color?;
        }

        private void Choose(object item)
        {
            SelectedItem = item;
            Chosen?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// A split button whose drop-down is a RadColorSelector built from the palettes; choosing a colour sets SelectedItem
    /// and SelectedColor, raises SelectedColorChanged and executes Command with CommandParameter.
    /// </summary>
    public class RadColorPicker : ContentControl
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(
            nameof(SelectedItem), typeof(object), typeof(RadColorPicker), new PropertyMetadata(null, OnSelectedItemChanged));

        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(
            nameof(SelectedColor), typeof(Color), typeof(RadColorPicker), new PropertyMetadata(Colors.Black, OnSelectedColorChanged));

        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            nameof(IsDropDownOpen), typeof(bool), typeof(RadColorPicker), new PropertyMetadata(false, OnIsDropDownOpenChanged));

        public static readonly RoutedEvent DropDownOpenedEvent = EventManager.RegisterRoutedEvent(
            nameof(DropDownOpened), RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadColorPicker));

        private readonly RadSplitButton splitButton = new RadSplitButton();
        private RadColorSelector selector;

        public RadColorPicker()
        {
            Content = splitButton;
            splitButton.Click += (sender, e) => RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent, this));
            splitButton.DropDownOpening += (sender, e) => IsDropDownOpen = true;
        }

        public event RadRoutedEventHandler DropDownOpened
        {
            add => AddHandler(DropDownOpenedEvent, value);
            remove => RemoveHandler(DropDownOpenedEvent, value);
        }

        public event RoutedEventHandler Click
        {
            add => AddHandler(ButtonBase.ClickEvent, value);
            remove => RemoveHandler(ButtonBase.ClickEvent, value);
        }

        public event EventHandler SelectedColorChanged;

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public Color SelectedColor
        {
            get => (Color)GetValue(SelectedColorProperty);
            set => SetValue(SelectedColorProperty, value);
        }

        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }

        public Color AutomaticColor { get; set; }

        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        public object AdditionalContent { get; set; }

        public bool IsRecentColorsActive { get; set; }

        public string RecentColorsHeaderText { get; set; }

        public IEnumerable RecentColorsItemsSource { get; set; }

        public string StandardPaletteHeaderText { get; set; }

        public int MainPaletteColumnsCount { get; set; } = 10;

        public IEnumerable MainPaletteItemsSource { get; set; }

        public IEnumerable StandardPaletteItemsSource { get; set; }

        public IEnumerable ThemePaletteItemsSource { get; set; }

        private static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (RadColorPicker)d;
            Color? color = e.NewValue is Color value ? value : RadColorSelector.ColorOf(e.NewValue);
            picker.SelectedColor = color ?? picker.AutomaticColor;
            if (picker.selector != null)
            {
                picker.selector.SelectedItem = e.NewValue;
            }
        }

        private static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadColorPicker)d).SelectedColorChanged?.Invoke(d, EventArgs.Empty);
        }

        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (RadColorPicker)d;
            if ((bool)e.NewValue)
            {
                picker.splitButton.DropDownContent = picker.selector ??= picker.CreateSelector();
            }

            picker.splitButton.IsOpen = (bool)e.NewValue;
            if ((bool)e.NewValue)
            {
                picker.RaiseEvent(new RadRoutedEventArgs(DropDownOpenedEvent, picker));
            }
        }

        private RadColorSelector CreateSelector()
        {
            var created = new RadColorSelector
            {
                AutomaticColor = AutomaticColor,
                Command = Command,
                CommandParameter = CommandParameter,
            };
            created.AddPalette(ThemePaletteItemsSource);
            created.AddPalette(MainPaletteItemsSource);
            created.AddPalette(StandardPaletteItemsSource);
            created.AddPalette(IsRecentColorsActive ? RecentColorsItemsSource : null);
            if (AdditionalContent is UIElement additional)
            {
                ((Panel)created.Content).Children.Add(additional);
            }

            created.SelectedItem = SelectedItem;
            created.SelectedItemChanged += (sender, e) => SelectedItem = created.SelectedItem;
            created.Chosen += (sender, e) =>
            {
                IsDropDownOpen = false;
                if (Command?.CanExecute(CommandParameter) == true)
                {
                    Command.Execute(CommandParameter);
                }
            };
            return created;
        }
    }
}
