/*
 * Declares the bindable properties of a WPF user control that shows a name-and-address string: its
 * text, brush, font weight and a collection of regex matches. The CLR properties only read and
 * write through the dependency property system, and how the values are drawn is left to the XAML
 * loaded by InitializeComponent.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalreRex.Mail.Wpf.Views
{
	/// <summary>
	/// Interaction logic for NameAddressView.xaml
	/// </summary>
	public partial class NameAddressView : UserControl
	{
		public static readonly DependencyProperty NameAddressTextProperty = 
			DependencyProperty.Register("NameAddressText", typeof(string), typeof(NameAddressView));

		/// <summary>
		/// Brushes.Black is frozen, so this one default instance can be shared by every control.
		/// </summary>
		public static readonly DependencyProperty NameAddressTextForegroundProperty =
			DependencyProperty.Register("NameAddressTextForeground", typeof(SolidColorBrush), typeof(NameAddressView),
				new PropertyMetadata(Brushes.Black));

		/// <summary>
		/// No metadata is passed, so the default is default(FontWeight).
		/// </summary>
		public static readonly DependencyProperty NameAddressTextFontWeightProperty =
			DependencyProperty.Register("NameAddressTextFontWeight", typeof(FontWeight), typeof(NameAddressView));

		/// <summary>
		/// AffectsRender makes WPF invalidate this control's rendering whenever a different
		/// MatchCollection is assigned; the default is null.
		/// </summary>
		public static readonly DependencyProperty HighlightMatchesProperty =
		DependencyProperty.Register(
			"HighlightMatches", typeof(MatchCollection), typeof(NameAddressView),
			new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

		public string NameAddressText
		{
			get { return (string)GetValue(NameAddressTextProperty); }
			set { SetValue(NameAddressTextProperty, value); }
		}

		public SolidColorBrush NameAddressTextForeground
		{
			get { return (SolidColorBrush)GetValue(NameAddressTextForegroundProperty); }
			set { SetValue(NameAddressTextForegroundProperty, value); }
		}

		public FontWeight NameAddressTextFontWeight
		{
			get { return (FontWeight)GetValue(NameAddressTextFontWeightProperty); }
			set { SetValue(NameAddressTextFontWeightProperty, value); }
		}

		public MatchCollection HighlightMatches
		{
			get { return (MatchCollection)GetValue(HighlightMatchesProperty); }
			set { SetValue(HighlightMatchesProperty, value); }
		}

		public NameAddressView()
		{
			InitializeComponent();
		}
	}
}
