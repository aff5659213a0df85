using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MiraLor
{
    /// <summary>
    /// A side bar of a document window (comments, themes, …): a content control that the window shows
    /// beside the document while it is expanded. Collapsing it raises Closing first, and a handler
    /// that cancels keeps it open.
    /// </summary>
    public class SideBarBase : ContentControl
    {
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

        /// <summary>A part of the side bar's template by name; null when the template has none.</summary>
        public T GetRequiredTemplateChild<T>(string childName) where T : DependencyObject
        {
            return (T)GetTemplateChild(childName);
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
