/*
 * User control that exposes a label text and an address text as dependency properties, with their
 * brushes, visibility, font weight and a set of regex matches, so XAML can bind and style them.
 * The class has no logic beyond InitializeComponent. Every CLR property is a plain wrapper over
 * GetValue and SetValue, and the defaults come from the registrations.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GalreRex.Framework.Wpf.Controls;

namespace GalreRex.Mail.Wpf.Views
{
	/// <summary>
	/// Interaction logic for LabelAddressView.xaml
	/// </summary>
	public partial class LabelAddressView : UserControl
	{
        public static readonly DependencyProperty AddressTextProperty =
            DependencyProperty.Register("AddressText", typeof(string), typeof(LabelAddressView));

        public static readonly DependencyProperty LabelTextProperty =
            DependencyProperty.Register("LabelText", typeof(string), typeof(LabelAddressView));

        /// <summary>
        /// Defaults to black. It is typed as Brush, unlike AddressTextForeground, which only
        /// accepts a SolidColorBrush.
        /// </summary>
        public static readonly DependencyProperty LabelTextForegroundProperty =
            DependencyProperty.Register("LabelTextForeground", typeof(Brush), typeof(LabelAddressView), new PropertyMetadata(Brushes.Black));

        /// <summary>
        /// Visible by default, so the label shows unless a binding sets Hidden or Collapsed.
        /// </summary>
        public static readonly DependencyProperty LabelTextVisibilityProperty =
           DependencyProperty.Register("LabelTextVisibility", typeof(Visibility), typeof(LabelAddressView), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Registered as SolidColorBrush. The default Brushes.Black is one, but assigning any other
        /// Brush type fails the property's type check.
        /// </summary>
        public static readonly DependencyProperty AddressTextForegroundProperty =
            DependencyProperty.Register("AddressTextForeground", typeof(SolidColorBrush), typeof(LabelAddressView), new PropertyMetadata(Brushes.Black));

        /// <summary>
        /// There is no metadata, so the default is default(FontWeight) until something sets it.
        /// </summary>
        public static readonly DependencyProperty AddressTextFontWeightProperty =
            DependencyProperty.Register("AddressTextFontWeight", typeof(FontWeight), typeof(LabelAddressView));

		/// <summary>
		/// AffectsRender makes WPF re-render the control whenever a new MatchCollection is
		/// assigned. The null default means nothing is highlighted.
		/// </summary>
		public static readonly DependencyProperty HighlightMatchesProperty =
			DependencyProperty.Register("HighlightMatches", typeof(MatchCollection), typeof(LabelAddressView), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

		/// <summary>
		/// XAML bindings set the value straight through the dependency property and skip these
		/// wrappers, so any logic added to a setter would not run for bound values.
		/// </summary>
		public MatchCollection HighlightMatches
		{
			get { return (MatchCollection)GetValue(HighlightMatchesProperty); }
			set { SetValue(HighlightMatchesProperty, value); }
		}

        public LabelAddressView()
		{
			InitializeComponent();
		}

        public string AddressText
        {
            get { return (string)GetValue(AddressTextProperty); }
            set { SetValue(AddressTextProperty, value); }
        }

        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        public Brush LabelTextForeground
        {
            get { return (Brush)GetValue(LabelTextForegroundProperty); }
            set { SetValue(LabelTextForegroundProperty, value); }
        }

        public Visibility LabelTextVisibility
        {
            get { return (Visibility)GetValue(LabelTextVisibilityProperty); }
            set { SetValue(LabelTextVisibilityProperty, value); }
        }

        public SolidColorBrush AddressTextForeground
        {
            get { return (SolidColorBrush)GetValue(AddressTextForegroundProperty); }
            set { SetValue(AddressTextForegroundProperty, value); }
        }

        public FontWeight AddressTextFontWeight
        {
            get { return (FontWeight)GetValue(AddressTextFontWeightProperty); }
            set { SetValue(AddressTextFontWeightProperty, value); }
        }
    }
}
