using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace MiraLor
{
    /// <summary>
    /// A side bar of a document window (comments, themes, …): a content control that the window shows
    /// beside the document while it is expanded. Collapsing it raises Closing first, and a handler
    /// that cancels keeps it open. Its header holds a close button while it is expanded.
    /// </summary>
    public class SideBarBase : ContentControl
    {
        /// <summary>The side bar's layout: its header (the close button, PART_CloseButton, shown while expanded) over its content.</summary>
        private static readonly ControlTemplate LayoutTemplate = CreateLayoutTemplate();

        public SideBarBase()
        {
            Template = LayoutTemplate;
        }

        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(SideBarBase),
                new FrameworkPropertyMetadata(false, null, CoerceIsExpanded));

        /// <summary>Raised before the side bar collapses; setting Cancel keeps it expanded.</summary>
        public event CancelEventHandler Closing;

        /// <summary>The window's side where the side bar stands.</summary>
        public SideBarPosition Position { get; set; }

        /// <summary>The command of the side bar's close button.</summary>
        public ICommand CloseCommand { get; set; }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// Brings the expanded side bar forward and gives it the keyboard focus: one that stands in no pane
        /// yet is shown by the main window first, and one on a pane's tab selects its tab.
        /// </summary>
        public void Select()
        {
            if (Parent == null)
                (Application.Current?.MainWindow as OfficeWindowBase)?.ShowSideBar(this);
            if (Parent is TabItem tab)
                tab.IsSelected = true;
            Visibility = Visibility.Visible;
            Focus();
        }

        /// <summary>
        /// The close button's action: the side bar collapses (its Closing handlers may keep it open), then, once
        /// collapsed, its CloseCommand runs (the one its service set, if any).
        /// </summary>
        public void Close()
        {
            SetCurrentValue(IsExpandedProperty, false);
            if (!IsExpanded)
                CloseCommand?.Execute(null);
        }

        /// <summary>A part of the side bar's template by name; null when the template has none.</summary>
        public T GetRequiredTemplateChild<T>(string childName) where T : DependencyObject
        {
            return (T)GetTemplateChild(childName);
        }

        private static ControlTemplate CreateLayoutTemplate()
        {
            var close = new FrameworkElementFactory(typeof(Button), "PART_CloseButton");
            close.SetValue(ContentProperty, "\u2715");
            close.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Right);
            close.SetValue(DockPanel.DockProperty, Dock.Top);
            close.SetBinding(VisibilityProperty, new Binding(nameof(IsExpanded)) { RelativeSource = RelativeSource.TemplatedParent, Converter = new BooleanToVisibilityConverter() });
            close.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) => ((SideBarBase)((Button)sender).TemplatedParent).Close()));
            var layout = new FrameworkElementFactory(typeof(DockPanel));
            layout.AppendChild(close);
            layout.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));
            return new ControlTemplate(typeof(SideBarBase)) { VisualTree = layout };
        }

        private static object CoerceIsExpanded(DependencyObject d, object value)
        {
            SideBarBase sideBar = (SideBarBase)d;
            if (!(bool)value && sideBar.IsExpanded)
            {
                CancelEventArgs e = new CancelEventArgs();
                sideBar.Closing?.Invoke(sideBar, e);
                if (e.Cancel)
                {
                    return true;
                }
            }

            sideBar.Visibility = (bool)value ? Visibility.Visible : Visibility.Collapsed;
            return value;
        }
    }
}
