// Stand-in for Telerik UI for WPF's ribbon (Telerik.Windows.Controls): the ribbon view, its tabs and groups, the
// items of its combo box and its tooltip, which the suite's windows and ribbons declare in XAML and derive from. The ribbon shows one
// tab at a time, each tab its groups side by side (in further rows past the window's width), each group its items over its header (the tab and the group build their
// templates in code, so that they show with no theme's help); only the members the suite calls.
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Shows its <see cref="RadRibbonTab"/>s as tabs: the tab's header names it, the tab itself is its page.
    /// </summary>
    public class RadRibbonView : TabControl
    {
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            if (element is TabItem container && item is RadRibbonTab tab)
            {
                container.Header = tab.Header;
                container.Content = tab;
            }
        }
    }

    /// <summary>
    /// One page of the ribbon: its groups stand side by side, those past the window's width in a further row (the ribbon
    /// view shows its header on the tab).
    /// </summary>
    public class RadRibbonTab : HeaderedItemsControl
    {
        static RadRibbonTab()
        {
            var panel = new ItemsPanelTemplate(new FrameworkElementFactory(typeof(WrapPanel)));
            panel.Seal();
            ItemsPanelProperty.OverrideMetadata(typeof(RadRibbonTab), new FrameworkPropertyMetadata(panel));
        }

        public RadRibbonTab()
        {
            Template = new ControlTemplate(typeof(RadRibbonTab)) { VisualTree = new FrameworkElementFactory(typeof(ItemsPresenter)) };
        }

        internal static ItemsPanelTemplate HorizontalPanel()
        {
            var panel = new FrameworkElementFactory(typeof(StackPanel));
            panel.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            var template = new ItemsPanelTemplate(panel);
            template.Seal();
            return template;
        }
    }

    /// <summary>
    /// A titled group of ribbon controls: its items side by side over its header.
    /// </summary>
    public class RadRibbonGroup : HeaderedItemsControl
    {
        static RadRibbonGroup()
        {
            ItemsPanelProperty.OverrideMetadata(typeof(RadRibbonGroup), new FrameworkPropertyMetadata(RadRibbonTab.HorizontalPanel()));
        }

        public RadRibbonGroup()
        {
            Template = CreateTemplate();
        }

        private static ControlTemplate CreateTemplate()
        {
            var header = new FrameworkElementFactory(typeof(ContentPresenter));
            header.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(HeaderProperty));
            header.SetValue(ContentPresenter.ContentTemplateProperty, new TemplateBindingExtension(HeaderTemplateProperty));
            header.SetValue(DockPanel.DockProperty, Dock.Bottom);
            header.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);

            var panel = new FrameworkElementFactory(typeof(DockPanel));
            panel.AppendChild(header);
            panel.AppendChild(new FrameworkElementFactory(typeof(ItemsPresenter)));

            var border = new FrameworkElementFactory(typeof(Border));
            border.SetValue(Border.PaddingProperty, new Thickness(4, 2, 4, 2));
            border.SetValue(Border.BorderBrushProperty, SystemColors.ControlDarkBrush);
            border.SetValue(Border.BorderThicknessProperty, new Thickness(0, 0, 1, 0));
            border.AppendChild(panel);
            return new ControlTemplate(typeof(RadRibbonGroup)) { VisualTree = border };
        }
    }

    public class RadRibbonComboBoxItem : RadComboBoxItem
    {
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The ribbon's tooltip: its title over its description.
    /// </summary>
    public class ScreenTip : ToolTip
    {
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(ScreenTip), new PropertyMetadata(null, OnTextChanged));

        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(
            nameof(Description), typeof(string), typeof(ScreenTip), new PropertyMetadata(null, OnTextChanged));

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tip = (ScreenTip)d;
            tip.Content = string.IsNullOrEmpty(tip.Description) ? tip.Title : tip.Title + "\n" + tip.Description;
        }
    }
}
