/*
 * Lists the names of pivot table features to show in a dialog.
 */
using System.Collections.Generic;

namespace Spreadsheet.ViewModels
{
	public class UnsupportedPivotFeaturesDialogViewModel
	{
		public List<string> UnsupportedFeatures { get; set; }
	}
}
