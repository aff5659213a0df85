/*
 * Code-behind for the home screen top-files control. It loads its markup and exposes a
 * MoreOptionsVisibility dependency property that the markup or its users can bind to.
 */
namespace MiraLor
{
    using System.Windows;
    using System.Windows.Controls;

    public partial class HomeScreenTop10FilesUserControl : UserControl
    {

        public HomeScreenTop10FilesUserControl()
        {
            InitializeComponent();
        }

        public Visibility MoreOptionsVisibility
        {
            get => (Visibility)GetValue(MoreOptionsVisibilityProperty);
            set => SetValue(MoreOptionsVisibilityProperty, value);
        }
        /// <summary>
        /// Defaults to Visible, so the element stays shown unless a consumer sets Hidden or
        /// Collapsed.
        /// </summary>
        public static readonly DependencyProperty MoreOptionsVisibilityProperty =
            DependencyProperty.Register("MoreOptionsVisibility", typeof(Visibility), typeof(HomeScreenTop10FilesUserControl), new PropertyMetadata(Visibility.Visible));
    }
}
