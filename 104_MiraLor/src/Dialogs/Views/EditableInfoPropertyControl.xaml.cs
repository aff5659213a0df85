/*
 * User control with one bindable dependency property, PropertyTextBlockWidth, which defaults to
 * 500.0 when nothing sets it.
 */
using System.Windows;
using System.Windows.Controls;

namespace MiraLor.Dialogs.Views
{
	/// <summary>
	/// Interaction logic for EditableInfoPropertyControl.xaml
	/// </summary>
	public partial class EditableInfoPropertyControl : UserControl
	{
		public static readonly DependencyProperty PropertyTextBlockWidthProperty =
			DependencyProperty.Register(nameof(PropertyTextBlockWidth), typeof(double), typeof(EditableInfoPropertyControl), new PropertyMetadata(500.0));

		public EditableInfoPropertyControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// CLR wrapper over the dependency property; bindings and styles call GetValue and SetValue
		/// directly, so logic added here is bypassed.
		/// </summary>
		public double PropertyTextBlockWidth
		{
			get { return (double)GetValue(PropertyTextBlockWidthProperty); }
			set { SetValue(PropertyTextBlockWidthProperty, value); }
		}
	}
}
