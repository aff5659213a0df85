using System.Windows.Controls;

namespace Spreadsheet.Controls
{
	/// <summary>
	/// Interaction logic for DataValidationInputMessageControl.xaml
	/// </summary>
	public partial class DataValidationInputMessageControl : UserControl
	{
		/// <summary>
		/// Only loads the XAML layout for the input message.
		/// </summary>
		public DataValidationInputMessageControl()
		{
			InitializeComponent();
		}
	}
}
