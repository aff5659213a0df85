/*
 * Code-behind for a user control that only loads its XAML content.
 */
using System.Windows.Controls;

namespace Spreadsheet.Controls
{
	public partial class DataBarsPart : UserControl
	{
		public DataBarsPart()
		{
			InitializeComponent();
		}
	}
}
