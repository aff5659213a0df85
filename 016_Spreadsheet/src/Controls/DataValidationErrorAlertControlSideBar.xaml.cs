/*
 * Code-behind for the error-alert sidebar user control; it only loads its XAML content.
 */
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
	/// <summary>
	/// Interaction logic for DataValidationErrorAlertControlSideBar.xaml
	/// </summary>
	public partial class DataValidationErrorAlertControlSideBar : UserControl
	{
		public DataValidationErrorAlertControlSideBar()
		{
			InitializeComponent();
		}
	}
}
