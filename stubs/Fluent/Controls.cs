// Stand-in for Fluent.Ribbon (not served here): the ribbon controls that the suite derives from or
// looks for, each on the WPF control it extends, with only the members the suite calls.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

[assembly: XmlnsDefinition("urn:fluent-ribbon", "Fluent")]

namespace Fluent
{
    /// <summary>
    /// The size a ribbon control is laid out at.
    /// </summary>
    public enum RibbonControlSize
    {
        Large,
        Middle,
        Small
    }

    /// <summary>
    /// The ribbon's attached properties that the suite sets on its items: the icon's size (the suite passes its own
    /// size enum).
    /// </summary>
    public static class RibbonProperties
    {
        public static readonly DependencyProperty IconSizeProperty = DependencyProperty.RegisterAttached(
            "IconSize", typeof(Enum), typeof(RibbonProperties));

        public static void SetIconSize(DependencyObject element, Enum value) => element.SetValue(IconSizeProperty, value);
    }

    /// <summary>
    /// A ribbon button: its header, small and large icon, key tip and size, which the suite's ribbon
    /// descriptors fill in.
    /// </summary>
    public class Button : System.Windows.Controls.Button
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            nameof(Header), typeof(object), typeof(Button));

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon), typeof(object), typeof(Button));

        public static readonly DependencyProperty LargeIconProperty = DependencyProperty.Register(
            nameof(LargeIcon), typeof(object), typeof(Button));

        public static readonly DependencyProperty KeyTipProperty = DependencyProperty.Register(
            nameof(KeyTip), typeof(string), typeof(Button));

        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register(
            nameof(Size), typeof(RibbonControlSize), typeof(Button), new PropertyMetadata(RibbonControlSize.Large));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public object Icon
        {
            get => GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public object LargeIcon
        {
            get => GetValue(LargeIconProperty);
            set => SetValue(LargeIconProperty, value);
        }

        public string KeyTip
        {
            get => (string)GetValue(KeyTipProperty);
            set => SetValue(KeyTipProperty, value);
        }

        public RibbonControlSize Size
        {
            get => (RibbonControlSize)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }
    }

    public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public static readonly DependencyProperty HeaderProperty = Button.HeaderProperty.AddOwner(typeof(ToggleButton));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public static readonly DependencyProperty IconProperty = Button.IconProperty.AddOwner(typeof(ToggleButton));

        public static readonly DependencyProperty LargeIconProperty = Button.LargeIconProperty.AddOwner(typeof(ToggleButton));

        public static readonly DependencyProperty KeyTipProperty = Button.KeyTipProperty.AddOwner(typeof(ToggleButton));

        public static readonly DependencyProperty SizeProperty = Button.SizeProperty.AddOwner(typeof(ToggleButton));

        /// <summary>
        /// The size the ribbon lays the button out at ("Large", "Middle", "Small"); kept as given.
        /// </summary>
        public string SizeDefinition { get; set; }

        public RibbonControlSize Size
        {
            get => (RibbonControlSize)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }
    }

    public class MenuItem : System.Windows.Controls.MenuItem
    {
        /// <summary>The element that holds this item in the logical tree.</summary>
        public DependencyObject LogicalParent => Parent;
    }

    /// <summary>A control that opens a drop-down.</summary>
    public interface IDropDownControl
    {
        bool IsDropDownOpen { get; set; }
    }

    public class DropDownButton : ItemsControl, IDropDownControl
    {
        public static readonly DependencyProperty HeaderProperty = Button.HeaderProperty.AddOwner(typeof(DropDownButton));

        public static readonly DependencyProperty IconProperty = Button.IconProperty.AddOwner(typeof(DropDownButton));

        public static readonly DependencyProperty LargeIconProperty = Button.LargeIconProperty.AddOwner(typeof(DropDownButton));

        public static readonly DependencyProperty KeyTipProperty = Button.KeyTipProperty.AddOwner(typeof(DropDownButton));

        public static readonly DependencyProperty SizeProperty = Button.SizeProperty.AddOwner(typeof(DropDownButton));

        public RibbonControlSize Size
        {
            get => (RibbonControlSize)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        static DropDownButton()
        {
            // A dismiss request raised inside the drop-down closes it.
            EventManager.RegisterClassHandler(typeof(DropDownButton), PopupService.DismissPopupEvent,
                new RoutedEventHandler((sender, e) => ((DropDownButton)sender).IsDropDownOpen = false));
        }

        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            nameof(IsDropDownOpen), typeof(bool), typeof(DropDownButton),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsDropDownOpenChanged));

        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }

        /// <summary>
        /// The template's popup (part PART_Popup); null before the template is applied.
        /// </summary>
        public Popup DropDownPopup { get; private set; }

        public event EventHandler DropDownOpened;

        public event EventHandler DropDownClosed;

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            DropDownPopup = GetTemplateChild("PART_Popup") as Popup;
        }

        protected virtual void OnDropDownOpened()
        {
            DropDownOpened?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnDropDownClosed()
        {
            DropDownClosed?.Invoke(this, EventArgs.Empty);
        }

        private static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (DropDownButton)d;

            if ((bool)e.NewValue)
            {
                button.OnDropDownOpened();
            }
            else
            {
                button.OnDropDownClosed();
            }
        }
    }

    public enum RibbonGroupBoxState
    {
        Large,
        Middle,
        Small,
        Collapsed
    }

    public class RibbonGroupBox : HeaderedItemsControl
    {
        public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
            nameof(State), typeof(RibbonGroupBoxState), typeof(RibbonGroupBox), new PropertyMetadata(RibbonGroupBoxState.Large));

        /// <summary>
        /// How much room the group has: the ribbon sets it as its width changes.
        /// </summary>
        public RibbonGroupBoxState State
        {
            get => (RibbonGroupBoxState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }
    }

    public class SplitButton : DropDownButton
    {
        public static readonly DependencyProperty CommandProperty = ButtonBase.CommandProperty.AddOwner(typeof(SplitButton));

        public static readonly RoutedEvent ClickEvent = ButtonBase.ClickEvent.AddOwner(typeof(SplitButton));

        /// <summary>
        /// Raised when the button half (a button in its template) is clicked.
        /// </summary>
        public event RoutedEventHandler Click
        {
            add => AddHandler(ClickEvent, value);
            remove => RemoveHandler(ClickEvent, value);
        }

        public static readonly DependencyProperty CanAddToQuickAccessToolBarProperty = DependencyProperty.Register(
            nameof(CanAddToQuickAccessToolBar), typeof(bool), typeof(SplitButton), new PropertyMetadata(true));

        /// <summary>
        /// Whether the user may pin the button to the quick access toolbar.
        /// </summary>
        public bool CanAddToQuickAccessToolBar
        {
            get => (bool)GetValue(CanAddToQuickAccessToolBarProperty);
            set => SetValue(CanAddToQuickAccessToolBarProperty, value);
        }

        /// <summary>
        /// What the button half runs when it is clicked.
        /// </summary>
        public System.Windows.Input.ICommand Command
        {
            get => (System.Windows.Input.ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }

    /// <summary>
    /// The ribbon itself; the suite looks for it among an element's ancestors. Its markup content is its tabs.
    /// </summary>
    [ContentProperty(nameof(Tabs))]
    public class Ribbon : Control
    {
        private RibbonTabItem selectedTabItem;

        public Ribbon()
        {
            TabControl = new RibbonTabControl { ItemsSource = Tabs };
        }

        public System.Collections.ObjectModel.ObservableCollection<RibbonTabItem> Tabs { get; } = new System.Collections.ObjectModel.ObservableCollection<RibbonTabItem>();

        /// <summary>The control that lists the tabs (its items are Tabs).</summary>
        public RibbonTabControl TabControl { get; }

        /// <summary>The tab shown (null for none); a change raises SelectedTabChanged.</summary>
        public RibbonTabItem SelectedTabItem
        {
            get => selectedTabItem;
            set
            {
                if (selectedTabItem == value)
                    return;
                var removed = selectedTabItem == null ? new object[0] : new object[] { selectedTabItem };
                var added = value == null ? new object[0] : new object[] { value };
                selectedTabItem = value;
                SelectedTabChanged?.Invoke(this, new SelectionChangedEventArgs(Selector.SelectionChangedEvent, removed, added));
            }
        }

        /// <summary>Whether only the tabs' headers show (a tab's groups open over the content when it is clicked).</summary>
        public bool IsMinimized
        {
            get => (bool)GetValue(IsMinimizedProperty);
            set => SetValue(IsMinimizedProperty, value);
        }

        public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register(nameof(IsMinimized), typeof(bool), typeof(Ribbon),
            new PropertyMetadata(false, (d, e) => ((Ribbon)d).IsMinimizedChanged?.Invoke(d, e)));

        /// <summary>Raised when IsMinimized changes.</summary>
        public event DependencyPropertyChangedEventHandler IsMinimizedChanged;

        public event SelectionChangedEventHandler SelectedTabChanged;
    }

    /// <summary>
    /// A tab of the ribbon; its markup content is its groups.
    /// </summary>
    [ContentProperty(nameof(Groups))]
    public class RibbonTabItem : Control
    {
        public System.Collections.ObjectModel.ObservableCollection<RibbonGroupBox> Groups { get; } = new System.Collections.ObjectModel.ObservableCollection<RibbonGroupBox>();
    }

    /// <summary>
    /// A ribbon tooltip: a title over a description and an image, aligned under the ribbon or at the pointer.
    /// </summary>
    public class ScreenTip : ToolTip
    {
        public string Title { get; set; }

        public string Text { get; set; }

        public System.Windows.Media.ImageSource Image { get; set; }

        public bool IsRibbonAligned { get; set; } = true;
    }

    public class RibbonTabControl : Selector
    {
    }

    public class InRibbonGallery : Selector
    {
        public bool IsDropDownOpen { get; set; }

        /// <summary>The items' property that groups them (their group's header); the stand-in shows them in one list.</summary>
        public string GroupBy { get; set; }
    }

    public class IconPresenter : FrameworkElement
    {
    }
}

namespace Fluent
{
    public enum DismissPopupMode
    {
        Always
    }

    public enum DismissPopupReason
    {
        Undefined
    }

    /// <summary>
    /// Closes the drop-downs that hold an element: the request bubbles up from it to each of them.
    /// </summary>
    public static class PopupService
    {
        public static readonly RoutedEvent DismissPopupEvent = EventManager.RegisterRoutedEvent(
            "DismissPopup", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PopupService));

        public static void RaiseDismissPopupEvent(object sender, DismissPopupMode mode)
        {
            (sender as UIElement)?.RaiseEvent(new RoutedEventArgs(DismissPopupEvent, sender));
        }

        public static void RaiseDismissPopupEvent(object sender, DismissPopupMode mode, DismissPopupReason reason)
        {
            RaiseDismissPopupEvent(sender, mode);
        }
    }
}
