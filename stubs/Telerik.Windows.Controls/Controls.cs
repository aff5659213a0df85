// Stand-in for Telerik UI for WPF (Telerik.Windows.Controls): the tab control, list box, menu items, context menu, drop-down
// buttons, the VisualStudio2013 palette and the visual-tree look-ups (ParentOfType, ChildrenOfType) that the suite derives
// from, sets or calls; only the members the suite calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Telerik.Windows
{
    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public RadRoutedEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
        }
    }
}

namespace Telerik.Windows.Controls
{
    public class RadTabControl : TabControl
    {
    }

    public class RadTabItem : TabItem
    {
    }

    public class RadButton : Button
    {
    }

    /// <summary>
    /// A list box whose item containers are RadListBoxItems.
    /// </summary>
    public class RadListBox : ListBox
    {
        protected override DependencyObject GetContainerForItemOverride() => new RadListBoxItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is RadListBoxItem;
    }

    public class RadListBoxItem : ListBoxItem
    {
    }

    /// <summary>
    /// The text box of a Telerik input control; its watermark is not rebuilt.
    /// </summary>
    public class RadWatermarkTextBox : TextBox
    {
    }

    /// <summary>
    /// A menu item that is current while the keyboard is on it.
    /// </summary>
    public class RadMenuItem : MenuItem
    {
        public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register(
            nameof(IsCurrent), typeof(bool), typeof(RadMenuItem), new PropertyMetadata(false));

        public bool IsCurrent
        {
            get => (bool)GetValue(IsCurrentProperty);
            set => SetValue(IsCurrentProperty, value);
        }

        public static readonly DependencyProperty IconColumnWidthProperty = DependencyProperty.Register(
            nameof(IconColumnWidth), typeof(double), typeof(RadMenuItem), new PropertyMetadata(double.NaN));

        /// <summary>
        /// The width of the column the item's icon stands in; 0 leaves no room for one.
        /// </summary>
        public double IconColumnWidth
        {
            get => (double)GetValue(IconColumnWidthProperty);
            set => SetValue(IconColumnWidthProperty, value);
        }
    }

    /// <summary>
    /// A context menu whose opening reaches OnOpened(RadRoutedEventArgs).
    /// </summary>
    public partial class RadContextMenu : ContextMenu
    {
        protected override void OnOpened(RoutedEventArgs e)
        {
            OnOpened(new RadRoutedEventArgs(e.RoutedEvent, this));
        }

        protected virtual void OnOpened(RadRoutedEventArgs e)
        {
            base.OnOpened(e);
        }
    }

    /// <summary>
    /// A button that opens its DropDownContent in a popup below it: a click raises DropDownOpening, opens it, then raises DropDownOpened.
    /// </summary>
    public class RadDropDownButton : Button
    {
        public static readonly DependencyProperty DropDownContentProperty = DependencyProperty.Register(
            nameof(DropDownContent), typeof(object), typeof(RadDropDownButton), new PropertyMetadata(null));

        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register(
            nameof(IsOpen), typeof(bool), typeof(RadDropDownButton), new PropertyMetadata(false, OnIsOpenChanged));

        public static readonly DependencyProperty DropDownWidthProperty = DependencyProperty.Register(
            nameof(DropDownWidth), typeof(double), typeof(RadDropDownButton), new PropertyMetadata(double.NaN));

        private readonly Popup popup;

        public RadDropDownButton()
        {
            popup = new Popup { PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false };
            popup.Closed += (sender, e) => IsOpen = false;
            // The drop-down's content binds to the button's data context.
            popup.SetBinding(DataContextProperty, new System.Windows.Data.Binding(nameof(DataContext)) { Source = this });
        }

        public event RoutedEventHandler DropDownOpening;

        public event RoutedEventHandler DropDownOpened;

        public event RoutedEventHandler DropDownClosed;

        public object DropDownContent
        {
            get => GetValue(DropDownContentProperty);
            set => SetValue(DropDownContentProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        public double DropDownWidth
        {
            get => (double)GetValue(DropDownWidthProperty);
            set => SetValue(DropDownWidthProperty, value);
        }

        protected override void OnClick()
        {
            base.OnClick();
            if (!(this is RadSplitButton))
            {
                IsOpen = !IsOpen;
            }
        }

        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (RadDropDownButton)d;
            if ((bool)e.NewValue)
            {
                button.DropDownOpening?.Invoke(button, new RoutedEventArgs(ButtonBase.ClickEvent, button));
                button.popup.Child = button.DropDownContent as UIElement ?? new ContentControl { Content = button.DropDownContent };
                button.popup.Width = button.DropDownWidth;
            }

            button.popup.IsOpen = (bool)e.NewValue;
            if ((bool)e.NewValue)
            {
                button.DropDownOpened?.Invoke(button, new RoutedEventArgs(ButtonBase.ClickEvent, button));
            }
            else
            {
                button.DropDownClosed?.Invoke(button, new RoutedEventArgs(ButtonBase.ClickEvent, button));
            }
        }
    }

    /// <summary>
    /// A drop-down button in two parts, on a template built in code: a click on its main part (its content) runs its
    /// command, raising Click; its arrow opens and closes the drop-down.
    /// </summary>
    public class RadSplitButton : RadDropDownButton
    {
        public RadSplitButton()
        {
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(MarginProperty, new Thickness(4, 2, 4, 2));
            content.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);

            var arrow = new FrameworkElementFactory(typeof(ToggleButton));
            arrow.SetValue(ContentProperty, "\u25BE");
            arrow.SetValue(DockPanel.DockProperty, Dock.Right);
            arrow.SetBinding(ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding(nameof(IsOpen)) { RelativeSource = System.Windows.Data.RelativeSource.TemplatedParent, Mode = System.Windows.Data.BindingMode.TwoWay });

            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(arrow);
            panel.AppendChild(content);

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            border.SetValue(Border.BorderBrushProperty, SystemColors.ControlDarkBrush);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            border.AppendChild(panel);
            Template = new ControlTemplate(typeof(RadSplitButton)) { VisualTree = border };
        }
    }

    public class RadRibbonDropDownButton : RadDropDownButton
    {
    }

    public class RadRibbonButton : RadButton
    {
    }

    /// <summary>
    /// The colours and font of the VisualStudio2013 theme, and its light, dark and blue presets.
    /// </summary>
    public class VisualStudio2013Palette
    {
        public enum ColorVariation
        {
            Light,
            Dark,
            Blue
        }

        public static VisualStudio2013Palette Palette { get; } = new VisualStudio2013Palette();

        public Color AccentColor { get; set; }
        public Color AccentDarkColor { get; set; }
        public Color MouseOverColor { get; set; }
        public Color BasicColor { get; set; }
        public Color SemiBasicColor { get; set; }
        public Color SelectedColor { get; set; }
        public Color AlternativeColor { get; set; }
        public FontFamily FontFamily { get; set; } = new FontFamily("Segoe UI");

        public static void LoadPreset(ColorVariation variation)
        {
            bool dark = variation == ColorVariation.Dark;
            Palette.AccentColor = Color.FromRgb(0x00, 0x7A, 0xCC);
            Palette.BasicColor = dark ? Color.FromRgb(0x3F, 0x3F, 0x46) : Color.FromRgb(0xCC, 0xCE, 0xDB);
            Palette.SemiBasicColor = dark ? Color.FromRgb(0x43, 0x43, 0x46) : Color.FromRgb(0xF5, 0xF5, 0xF5);
            Palette.AlternativeColor = dark ? Color.FromRgb(0x25, 0x25, 0x26) : Color.FromRgb(0xFF, 0xFF, 0xFF);
            Palette.SelectedColor = dark ? Color.FromRgb(0xFF, 0xFF, 0xFF) : Color.FromRgb(0x1E, 0x1E, 0x1E);
            Palette.MouseOverColor = dark ? Color.FromRgb(0x3E, 0x3E, 0x40) : Color.FromRgb(0xC9, 0xDE, 0xF5);
            Palette.AccentDarkColor = Color.FromRgb(0x00, 0x6C, 0xB4);
        }
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>The visual-tree look-ups of the library: an element's nearest ancestor, and its descendants, of a type.</summary>
    public static class ParentOfTypeExtensions
    {
        public static T ParentOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            for (DependencyObject parent = GetParent(element); parent != null; parent = GetParent(parent))
            {
                if (parent is T match)
                {
                    return match;
                }
            }

            return null;
        }

        public static System.Collections.Generic.IEnumerable<T> ChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            int count = element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetChildrenCount(element) : 0;
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                {
                    yield return match;
                }

                foreach (T descendant in ChildrenOfType<T>(child))
                {
                    yield return descendant;
                }
            }
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            if (element == null)
            {
                return null;
            }

            DependencyObject parent = element is Visual || element is System.Windows.Media.Media3D.Visual3D ? VisualTreeHelper.GetParent(element) : null;
            return parent ?? LogicalTreeHelper.GetParent(element);
        }
    }
}
