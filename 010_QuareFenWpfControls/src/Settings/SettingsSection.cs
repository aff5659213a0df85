/*
 * ContentControl extended with a string Title dependency property, null by default, that templates
 * or bindings can read.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuareFen.Wpf.Controls.Settings
{
	public class SettingsSection : ContentControl
	{
		public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
			nameof(Title),
			typeof(string),
			typeof(SettingsSection),
			new PropertyMetadata(default));

		public string Title
		{
			get => (string)GetValue(TitleProperty);
			set => SetValue(TitleProperty, value);
		}
	}
}
