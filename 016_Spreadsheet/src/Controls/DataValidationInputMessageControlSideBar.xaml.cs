/*
 * Code-behind for the input-message sidebar user control; it only loads its XAML content.
 */
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
	/// <summary>
	/// Interaction logic for DataValidationInputMessageControlSideBar.xaml
	/// </summary>
	public partial class DataValidationInputMessageControlSideBar : UserControl
	{
		public DataValidationInputMessageControlSideBar()
		{
			InitializeComponent();
		}
	}
}
