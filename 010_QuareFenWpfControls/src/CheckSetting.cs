/*
 * A lookless control carrying a label string and a checked flag as dependency properties for its
 * template and bindings; Text starts as an empty string and IsChecked as false.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuareFen.Wpf.Controls
{
	public class CheckSetting : Control
	{
		public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(CheckSetting), new PropertyMetadata(string.Empty));

		public bool IsChecked
		{
			get { return (bool)GetValue( IsCheckedProperty ); }
			set { SetValue( IsCheckedProperty, value ); }
		}

		public string Text
		{
			get => (string)GetValue( TextProperty );
			set => SetValue( TextProperty, value );
		}

		/// <summary>
		/// Two-way by default, so a binding that omits Mode writes toggles back to its source.
		/// </summary>
		public static readonly DependencyProperty IsCheckedProperty =
			DependencyProperty.Register( nameof( IsChecked ), typeof(bool), typeof(CheckSetting), new FrameworkPropertyMetadata( false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault ) );
	}
}
