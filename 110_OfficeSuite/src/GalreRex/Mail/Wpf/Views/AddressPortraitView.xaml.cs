/*
 * Code-behind for a WPF user control that registers one dependency property, InitialsFontSize,
 * which the XAML loaded by InitializeComponent and any parent can bind to or set.
 */
using GalreRex.Framework.Wpf.ViewModels;
using GalreRex.Mail.Common.Model;
using System.Windows;
using System.Windows.Controls;

namespace GalreRex.Mail.Wpf.Views
{
	/// <summary>
	/// Interaction logic for AddressPortraitView.xaml
	/// </summary>
	public partial class AddressPortraitView : UserControl
	{
		/// <summary>
		/// Falls back to 14.0 when no local value, style or binding supplies one.
		/// </summary>
		public static readonly DependencyProperty InitialsFontSizeProperty =
			DependencyProperty.Register(
				"InitialsFontSize", typeof(double), typeof(AddressPortraitView),
				new PropertyMetadata(14.0));

		public double InitialsFontSize
		{
			get { return (double)GetValue(InitialsFontSizeProperty); }
			set { SetValue(InitialsFontSizeProperty, value); }
		}

		public AddressPortraitView()
		{
			InitializeComponent();
		}
	}
}
