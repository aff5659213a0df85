/*
 * User control whose four dependency properties let XAML bind the hyperlink text, its read-only
 * state, the list of items and the selected item; the text, items and selected item bind two-way
 * by default.
 */
using System.Collections;
using System.Windows.Controls;
using MiraLor;
using System.Windows;

namespace WordApp
{
    /// <summary>
    /// Interaction logic for BookmarkHyperlinkControl.xaml
    /// </summary>
    public partial class BookmarkHyperlinkControl : UserControl
    {
        public BookmarkHyperlinkControl()
        {
            InitializeComponent();
        }

        public string TextToDisplay
        {
            get { return (string)GetValue(TextToDisplayProperty); }
            set { SetValue(TextToDisplayProperty, value); }
        }

        public bool TextToDisplayReadOnly
        {
            get { return (bool)GetValue(TextToDisplayReadOnlyProperty); }
            set { SetValue(TextToDisplayReadOnlyProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Defaults to an empty string rather than null; because it binds two-way by default, text
        /// typed into the control flows back to its source without Mode=TwoWay in the binding.
        /// </summary>
        public static readonly DependencyProperty TextToDisplayProperty =
            DependencyProperty.Register("TextToDisplay", typeof(string), typeof(BookmarkHyperlinkControl),
                new FrameworkPropertyMetadata(string.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Defaults to false and binds one-way unless the binding asks for more.
        /// </summary>
        public static readonly DependencyProperty TextToDisplayReadOnlyProperty =
            DependencyProperty.Register("TextToDisplayReadOnly", typeof(bool), typeof(BookmarkHyperlinkControl),
                new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(BookmarkHyperlinkControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Typed as object so any element of ItemsSource can be held; two-way by default so a
        /// selection made in the control updates the bound source.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(BookmarkHyperlinkControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
    }
}
