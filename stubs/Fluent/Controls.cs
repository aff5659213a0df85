// Stand-in for Fluent.Ribbon (not served here): the ribbon controls that the suite derives from or
// looks for, each on the WPF control it extends, with only the members the suite calls. The ribbon, its tabs,
// groups, drop-down and split buttons build their templates in code (RibbonTemplates), so that they show with
// no theme's help.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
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
    /// descriptors fill in. The header is shown as its content while no other content is set; a click closes
    /// the drop-downs that hold the button.
    /// </summary>
    public class Button : System.Windows.Controls.Button
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            nameof(Header), typeof(object), typeof(Button), new PropertyMetadata(null, OnHeaderChanged));

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon), typeof(object), typeof(Button));

        public static readonly DependencyProperty LargeIconProperty = DependencyProperty.Register(
            nameof(LargeIcon), typeof(object), typeof(Button));

        public static readonly DependencyProperty KeyTipProperty = DependencyProperty.Register(
            "KeyTip", typeof(string), typeof(Button));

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

        public RibbonControlSize Size
        {
            get => (RibbonControlSize)GetValue(SizeProperty);
            set => SetValue(SizeProperty, value);
        }

        protected override void OnClick()
        {
            PopupService.RaiseDismissPopupEvent(this, DismissPopupMode.Always);
            base.OnClick();
        }

        /// <summary>
        /// A button or toggle button (which share the property) shows its header as its content while no
        /// other content is set.
        /// </summary>
        internal static void OnHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ContentControl control && (control.Content == null || Equals(control.Content, e.OldValue)))
            {
                control.Content = e.NewValue;
            }
        }
    }

    /// <summary>
    /// A ribbon toggle button; its header is shown as its content while no other content is set.
    /// </summary>
    public class ToggleButton : System.Windows.Controls.Primitives.ToggleButton
    {
        public static readonly DependencyProperty HeaderProperty = Button.HeaderProperty.AddOwner(typeof(ToggleButton),
            new PropertyMetadata(null, Button.OnHeaderChanged));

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

    /// <summary>
    /// A ribbon menu item; a click on one without sub-items closes the drop-downs that hold it.
    /// </summary>
    public class MenuItem : System.Windows.Controls.MenuItem
    {
        /// <summary>The element that holds this item in the logical tree.</summary>
        public DependencyObject LogicalParent => Parent;

        protected override void OnClick()
        {
            if (!HasItems)
            {
                PopupService.RaiseDismissPopupEvent(this, DismissPopupMode.Always);
            }

            base.OnClick();
        }
    }

    /// <summary>A control that opens a drop-down.</summary>
    public interface IDropDownControl
    {
        bool IsDropDownOpen { get; set; }
    }

    /// <summary>
    /// A button showing its icon and header that opens its items in a drop-down (the template's PART_Popup)
    /// below it; a split button's template puts the button half (PART_Button, which runs Command) before the arrow
    /// that opens the drop-down.
    /// </summary>
    public class DropDownButton : ItemsControl, IDropDownControl
    {
        public static readonly DependencyProperty HeaderProperty = Button.HeaderProperty.AddOwner(typeof(DropDownButton));

        public static readonly DependencyProperty IconProperty = Button.IconProperty.AddOwner(typeof(DropDownButton));

        public static readonly DependencyProperty LargeIconProperty = Button.LargeIconProperty.AddOwner(typeof(DropDownButton));

        public static readonly DependencyProperty KeyTipProperty = Button.KeyTipProperty.AddOwner(typeof(DropDownButton));

        public static readonly DependencyProperty SizeProperty = Button.SizeProperty.AddOwner(typeof(DropDownButton));

        /// <summary>The template's part that opens the drop-down (its arrow).</summary>
        private UIElement dropDownToggle;

        public DropDownButton()
        {
            Template = RibbonTemplates.DropDownButton(this is SplitButton);
        }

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
            dropDownToggle = GetTemplateChild(RibbonTemplates.DropDownToggleName) as UIElement;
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

            // While the drop-down is open the arrow takes no click: a click outside the drop-down only closes it.
            if (button.dropDownToggle != null)
            {
                button.dropDownToggle.IsHitTestVisible = !(bool)e.NewValue;
            }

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

    /// <summary>
    /// A group of a ribbon tab: its items side by side over its header.
    /// </summary>
    public class RibbonGroupBox : HeaderedItemsControl
    {
        static RibbonGroupBox()
        {
            ItemsPanelProperty.OverrideMetadata(typeof(RibbonGroupBox), new FrameworkPropertyMetadata(RibbonTemplates.ItemsPanel(typeof(StackPanel), Orientation.Horizontal)));
        }

        public RibbonGroupBox()
        {
            Template = RibbonTemplates.GroupBox();
        }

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

    /// <summary>
    /// A drop-down button whose button half (PART_Button) runs Command and raises Click; its arrow opens the drop-down.
    /// </summary>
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
    /// The ribbon itself; the suite looks for it among an element's ancestors. Its markup content is its tabs,
    /// which its TabControl shows: their headers in a row, then the selected tab's groups. The tabs are its logical
    /// children, so their controls take the ribbon's DataContext.
    /// </summary>
    [ContentProperty(nameof(Tabs))]
    public class Ribbon : Control
    {
        public Ribbon()
        {
            TabControl = new RibbonTabControl { ItemsSource = Tabs };
            TabControl.SetBinding(RibbonTabControl.IsMinimizedProperty, new Binding(nameof(IsMinimized)) { Source = this, Mode = BindingMode.TwoWay });
            TabControl.SelectedTabChanged += (sender, e) => SelectedTabChanged?.Invoke(this, e);
            AddLogicalChild(TabControl);
            Tabs.CollectionChanged += OnTabsChanged;
            Template = RibbonTemplates.Ribbon();
        }

        public ObservableCollection<RibbonTabItem> Tabs { get; } = new ObservableCollection<RibbonTabItem>();

        /// <summary>The control that lists the tabs (its items are Tabs).</summary>
        public RibbonTabControl TabControl { get; }

        /// <summary>The tab shown (null for none): the TabControl's selected tab; a change raises SelectedTabChanged.</summary>
        public RibbonTabItem SelectedTabItem
        {
            get => TabControl.SelectedItem as RibbonTabItem;
            set => TabControl.SelectedItem = value;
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

        protected override IEnumerator LogicalChildren => new object[] { TabControl }.Concat(Tabs).GetEnumerator();

        private void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RibbonTemplates.UpdateLogicalChildren(e, RemoveLogicalChild, AddLogicalChild);
        }
    }

    /// <summary>
    /// A tab of the ribbon: its header, shown in the ribbon's row of tabs (a click selects the tab, a double click
    /// minimizes or restores the ribbon). Its markup content is its groups, its logical children, which the ribbon
    /// shows side by side while the tab is selected.
    /// </summary>
    [ContentProperty(nameof(Groups))]
    public class RibbonTabItem : Control
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            nameof(Header), typeof(object), typeof(RibbonTabItem));

        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            nameof(IsSelected), typeof(bool), typeof(RibbonTabItem), new PropertyMetadata(false));

        public RibbonTabItem()
        {
            GroupsContainer = new ItemsControl
            {
                ItemsSource = Groups,
                ItemsPanel = RibbonTemplates.ItemsPanel(typeof(StackPanel), Orientation.Horizontal),
                Template = RibbonTemplates.Items(),
            };
            Groups.CollectionChanged += OnGroupsChanged;
            Template = RibbonTemplates.TabItem();
        }

        public ObservableCollection<RibbonGroupBox> Groups { get; } = new ObservableCollection<RibbonGroupBox>();

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        /// <summary>Whether the ribbon shows this tab's groups; the tab control sets it.</summary>
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>The groups side by side, which the tab control shows while this tab is selected.</summary>
        internal ItemsControl GroupsContainer { get; }

        protected override IEnumerator LogicalChildren => Groups.GetEnumerator();

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (ItemsControl.ItemsControlFromItemContainer(this) is RibbonTabControl tabControl)
            {
                if (e.ClickCount == 2)
                {
                    tabControl.IsMinimized = !tabControl.IsMinimized;
                }
                else
                {
                    tabControl.Open(this);
                }

                e.Handled = true;
            }
        }

        private void OnGroupsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RibbonTemplates.UpdateLogicalChildren(e, RemoveLogicalChild, AddLogicalChild);
        }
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

    /// <summary>
    /// The ribbon's tabs: their headers in a row, and below them the selected tab's groups (PART_SelectedContentHost);
    /// while minimized only the headers show, and the selected tab's groups open in a drop-down (PART_Popup) when its
    /// header is clicked.
    /// </summary>
    public class RibbonTabControl : Selector
    {
        public static readonly DependencyProperty IsMinimizedProperty = DependencyProperty.Register(
            nameof(IsMinimized), typeof(bool), typeof(RibbonTabControl),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsMinimizedChanged));

        public static readonly DependencyProperty IsDropDownOpenProperty = DependencyProperty.Register(
            nameof(IsDropDownOpen), typeof(bool), typeof(RibbonTabControl),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        private Decorator contentHost;
        private Decorator popupContentHost;

        static RibbonTabControl()
        {
            // A dismiss request raised inside the minimized ribbon's drop-down closes it.
            EventManager.RegisterClassHandler(typeof(RibbonTabControl), PopupService.DismissPopupEvent,
                new RoutedEventHandler((sender, e) => ((RibbonTabControl)sender).IsDropDownOpen = false));
        }

        public RibbonTabControl()
        {
            Template = RibbonTemplates.TabControl();
            Loaded += (sender, e) => SelectFirstTab();
        }

        /// <summary>Raised when the selected tab changes (not for the selections of the controls in its groups).</summary>
        internal event SelectionChangedEventHandler SelectedTabChanged;

        public bool IsMinimized
        {
            get => (bool)GetValue(IsMinimizedProperty);
            set => SetValue(IsMinimizedProperty, value);
        }

        /// <summary>Whether the minimized ribbon shows the selected tab's groups in its drop-down.</summary>
        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            contentHost = GetTemplateChild("PART_SelectedContentHost") as Decorator;
            popupContentHost = GetTemplateChild("PART_PopupContentHost") as Decorator;
            ShowSelectedGroups();
        }

        /// <summary>Selects a tab whose header was clicked; in a minimized ribbon its groups open in the drop-down.</summary>
        internal void Open(RibbonTabItem tab)
        {
            SelectedItem = tab;
            if (IsMinimized)
            {
                IsDropDownOpen = true;
            }
        }

        protected override bool IsItemItsOwnContainerOverride(object item) => item is RibbonTabItem;

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            foreach (var tab in e.RemovedItems.OfType<RibbonTabItem>())
            {
                tab.IsSelected = false;
            }

            foreach (var tab in e.AddedItems.OfType<RibbonTabItem>())
            {
                tab.IsSelected = true;
            }

            if (IsMinimized)
            {
                IsDropDownOpen = SelectedItem != null;
            }

            ShowSelectedGroups();
            SelectedTabChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Puts the selected tab's groups below the headers, or in the drop-down while minimized.
        /// </summary>
        private void ShowSelectedGroups()
        {
            if (contentHost == null || popupContentHost == null)
            {
                return;
            }

            var groups = (SelectedItem as RibbonTabItem)?.GroupsContainer;
            contentHost.Child = null;
            popupContentHost.Child = null;
            (IsMinimized ? popupContentHost : contentHost).Child = groups;
        }

        /// <summary>A ribbon shown, or restored, with no tab selected selects its first tab.</summary>
        private void SelectFirstTab()
        {
            if (SelectedItem == null && !IsMinimized && Items.Count > 0)
            {
                SelectedIndex = 0;
            }
        }

        private static void OnIsMinimizedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tabControl = (RibbonTabControl)d;
            tabControl.IsDropDownOpen = false;
            tabControl.ShowSelectedGroups();
            tabControl.SelectFirstTab();
        }
    }

    /// <summary>
    /// A gallery of items in the ribbon: a list box (a click selects the item, raising SelectionChanged) whose items
    /// wrap in rows: a few items wide and as high as a ribbon's three rows of small buttons, its further rows scrolled to,
    /// so that the controls after it stay on screen.
    /// </summary>
    public class InRibbonGallery : ListBox
    {
        static InRibbonGallery()
        {
            ItemsPanelProperty.OverrideMetadata(typeof(InRibbonGallery), new FrameworkPropertyMetadata(RibbonTemplates.ItemsPanel(typeof(WrapPanel), Orientation.Horizontal)));
        }

        public InRibbonGallery()
        {
            ScrollViewer.SetHorizontalScrollBarVisibility(this, ScrollBarVisibility.Disabled);
            MaxWidth = 240;
            MaxHeight = 66;
        }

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
    /// <summary>
    /// The templates that the stand-in's containers and drop-downs build in code, in the plainest form, so that they
    /// show with no theme's help.
    /// </summary>
    internal static class RibbonTemplates
    {
        /// <summary>The name of a drop-down button's part that opens the drop-down.</summary>
        internal const string DropDownToggleName = "PART_ToggleButton";

        /// <summary>An items panel of the given type laid out in the given direction.</summary>
        internal static ItemsPanelTemplate ItemsPanel(Type panelType, Orientation orientation)
        {
            var panel = new FrameworkElementFactory(panelType);
            panel.SetValue(panelType == typeof(WrapPanel) ? WrapPanel.OrientationProperty : StackPanel.OrientationProperty, orientation);
            var template = new ItemsPanelTemplate(panel);
            template.Seal();
            return template;
        }

        /// <summary>An items control's items alone.</summary>
        internal static ControlTemplate Items()
        {
            return new ControlTemplate(typeof(ItemsControl)) { VisualTree = new FrameworkElementFactory(typeof(ItemsPresenter)) };
        }

        /// <summary>The ribbon: its TabControl.</summary>
        internal static ControlTemplate Ribbon()
        {
            var tabs = new FrameworkElementFactory(typeof(ContentPresenter));
            tabs.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Fluent.Ribbon.TabControl)) { RelativeSource = RelativeSource.TemplatedParent });
            return new ControlTemplate(typeof(Ribbon)) { VisualTree = Bordered(tabs) };
        }

        /// <summary>
        /// The tabs: their headers in a row (the items' panel), then the selected tab's groups; a drop-down below
        /// the headers holds them while the ribbon is minimized.
        /// </summary>
        internal static ControlTemplate TabControl()
        {
            var headers = new FrameworkElementFactory(typeof(StackPanel));
            headers.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            headers.SetValue(System.Windows.Controls.Panel.IsItemsHostProperty, true);
            headers.SetValue(DockPanel.DockProperty, Dock.Top);

            var popupContent = new FrameworkElementFactory(typeof(Border), "PART_PopupContentHost");
            popupContent.SetValue(Border.BackgroundProperty, SystemColors.ControlBrush);
            popupContent.SetValue(Border.BorderBrushProperty, SystemColors.ControlDarkBrush);
            popupContent.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            var popup = DropDown("PART_Popup", new Binding(nameof(RibbonTabControl.IsDropDownOpen)), popupContent);
            popup.SetValue(DockPanel.DockProperty, Dock.Top);

            var content = new FrameworkElementFactory(typeof(Border), "PART_SelectedContentHost");
            content.SetValue(Border.BorderBrushProperty, SystemColors.ControlDarkBrush);
            content.SetValue(Border.BorderThicknessProperty, new Thickness(0, 1, 0, 0));

            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(headers);
            panel.AppendChild(popup);
            panel.AppendChild(content);
            return new ControlTemplate(typeof(RibbonTabControl)) { VisualTree = Bordered(panel) };
        }

        /// <summary>A tab's header; the selected tab's stands out.</summary>
        internal static ControlTemplate TabItem()
        {
            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(RibbonTabItem.HeaderProperty));

            var border = new FrameworkElementFactory(typeof(Border), "border");
            border.SetValue(Border.PaddingProperty, new Thickness(8, 3, 8, 3));
            border.SetValue(Border.BorderThicknessProperty, new Thickness(1, 1, 1, 0));
            border.SetValue(Border.BorderBrushProperty, System.Windows.Media.Brushes.Transparent);
            border.SetValue(Border.BackgroundProperty, System.Windows.Media.Brushes.Transparent);
            border.AppendChild(header);

            var selected = new Trigger { Property = RibbonTabItem.IsSelectedProperty, Value = true };
            selected.Setters.Add(new Setter(Border.BackgroundProperty, SystemColors.ControlLightLightBrush, "border"));
            selected.Setters.Add(new Setter(Border.BorderBrushProperty, SystemColors.ControlDarkBrush, "border"));
            var template = new ControlTemplate(typeof(RibbonTabItem)) { VisualTree = border };
            template.Triggers.Add(selected);
            return template;
        }

        /// <summary>A group: its items (side by side, as its panel lays them) over its header.</summary>
        internal static ControlTemplate GroupBox()
        {
            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(HeaderedItemsControl.HeaderProperty));
            header.SetValue(ContentPresenter.ContentTemplateProperty, new TemplateBindingExtension(HeaderedItemsControl.HeaderTemplateProperty));
            header.SetValue(DockPanel.DockProperty, Dock.Bottom);
            header.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);

            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(header);
            panel.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.PaddingProperty, new Thickness(4, 2, 4, 2));
            border.SetValue(Border.BorderBrushProperty, SystemColors.ControlDarkBrush);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(0, 0, 1, 0));
            border.AppendChild(panel);
            return new ControlTemplate(typeof(RibbonGroupBox)) { VisualTree = border };
        }

        /// <summary>
        /// A drop-down button: a toggle button (its icon, header and an arrow) that opens its items in PART_Popup;
        /// for a split button, the button half PART_Button (its icon and header, running Command) and a toggle
        /// button with the arrow alone.
        /// </summary>
        internal static ControlTemplate DropDownButton(bool split)
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            var arrow = new FrameworkElementFactory(typeof(TextBlock));
            arrow.SetValue(TextBlock.TextProperty, "\u25BE");
            arrow.SetValue(FrameworkElement.MarginProperty, new Thickness(3, 0, 0, 0));
            arrow.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

            var toggle = new FrameworkElementFactory(typeof(System.Windows.Controls.Primitives.ToggleButton), DropDownToggleName);
            toggle.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty,
                new Binding(nameof(Fluent.DropDownButton.IsDropDownOpen)) { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });

            if (split)
            {
                var button = new FrameworkElementFactory(typeof(System.Windows.Controls.Button), "PART_Button");
                button.SetValue(ButtonBase.CommandProperty, new TemplateBindingExtension(SplitButton.CommandProperty));
                button.AppendChild(IconAndHeader());
                panel.AppendChild(button);
                toggle.AppendChild(arrow);
            }
            else
            {
                var face = IconAndHeader();
                face.AppendChild(arrow);
                toggle.AppendChild(face);
            }

            panel.AppendChild(toggle);

            var items = new FrameworkElementFactory(typeof(Border));
            items.SetValue(Border.BackgroundProperty, SystemColors.MenuBrush);
            items.SetValue(Border.BorderBrushProperty, SystemColors.ControlDarkBrush);
            items.SetValue(Border.BorderThicknessProperty, new Thickness(1));
            items.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));
            panel.AppendChild(DropDown("PART_Popup", new Binding(nameof(Fluent.DropDownButton.IsDropDownOpen)), items));

            return new ControlTemplate(typeof(DropDownButton)) { VisualTree = panel };
        }

        /// <summary>Keeps an element's logical children in step with a collection of them.</summary>
        internal static void UpdateLogicalChildren(NotifyCollectionChangedEventArgs e, Action<object> remove, Action<object> add)
        {
            foreach (var item in e.OldItems ?? new object[0])
            {
                remove(item);
            }

            foreach (var item in e.NewItems ?? new object[0])
            {
                add(item);
            }
        }

        /// <summary>A drop-down's icon then its header (Icon and Header of the templated control).</summary>
        private static FrameworkElementFactory IconAndHeader()
        {
            var icon = new FrameworkElementFactory(typeof(ContentPresenter));
            icon.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(Fluent.DropDownButton.IconProperty));
            icon.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(Fluent.DropDownButton.HeaderProperty));
            header.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);

            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            panel.AppendChild(icon);
            panel.AppendChild(header);
            return panel;
        }

        /// <summary>A popup below its parent, open while the templated control's property says so.</summary>
        private static FrameworkElementFactory DropDown(string name, Binding isOpen, FrameworkElementFactory child)
        {
            isOpen.RelativeSource = RelativeSource.TemplatedParent;
            isOpen.Mode = BindingMode.TwoWay;
            var popup = new FrameworkElementFactory(typeof(Popup), name);
            popup.SetBinding(Popup.IsOpenProperty, isOpen);
            popup.SetValue(Popup.StaysOpenProperty, false);
            popup.SetValue(Popup.PlacementProperty, PlacementMode.Bottom);
            popup.AppendChild(child);
            return popup;
        }

        /// <summary>The templated control's background and border around an element.</summary>
        private static FrameworkElementFactory Bordered(FrameworkElementFactory child)
        {
            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Control.BackgroundProperty));
            border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Control.BorderBrushProperty));
            border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Control.BorderThicknessProperty));
            border.AppendChild(child);
            return border;
        }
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
