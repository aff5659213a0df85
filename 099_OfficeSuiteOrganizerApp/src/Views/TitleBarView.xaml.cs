/*
 * Title bar view that loads its XAML and, once loaded, refreshes the print button's Command
 * binding from its source. GetBindingExpression gives null when Command is unbound, hence the
 * null-conditional call.
 */
using System.Windows.Controls;
using System.Windows;
using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Organizer.App.Views
{
	public partial class TitleBarView
	{
		public TitleBarView()
		{
			InitializeComponent();

			Loaded += TitleBarView_Loaded;
		}

		private void TitleBarView_Loaded(object sender, RoutedEventArgs e)
		{
			var btnBinding = printButton.GetBindingExpression(Button.CommandProperty);
			btnBinding?.UpdateTarget();
		}
	}
}
