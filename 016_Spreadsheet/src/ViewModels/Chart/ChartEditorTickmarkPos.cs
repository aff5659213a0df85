/*
 * Enumerates four chart tickmark positions: Cross, In, None and Out.
 */
namespace Spreadsheet.ViewModels.Chart
{
	public enum ChartEditorTickmarkPos
	{
		Cross,
		In,
		None,
		Out
	}
}
