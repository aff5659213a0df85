/*
 * Enumerates chart editor parameter keys, such as legend, axis, gridline, tickmark, data range and
 * series settings.
 */
namespace Spreadsheet.ViewModels.Chart
{
	public enum ChartEditorParam
	{
		LegendPos,
		Index,
		LabelPos,
		GridlinesKind,
		On,
		AxisType,
		AxisPos,
		GridlinesType,
		TickmarkPos,
		ChartType,
		DataRange,
		DataRangeValues,
		TitleText,
		ColorsIndex,
		InColumns,
		Value,
		IsFormula,
		SeriesIndex
	}
}
