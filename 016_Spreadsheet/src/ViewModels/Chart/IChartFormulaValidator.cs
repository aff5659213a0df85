/*
 * Validates text given for a chart's title, data range, labels, series name and X, Y, Z values.
 * Each check returns a bool and takes a flag for whether to show an error.
 */
namespace Spreadsheet.ViewModels.Chart
{
    public interface IChartFormulaValidator
    {
        bool IsValidChartTitle(string value, bool showErrorMessage);

        bool IsValidChartDataRange(string value, bool showErrorMessage);

        bool IsValidChartHorizontalLabels(string value, bool showErrorMessage);

        bool IsValidChartSeriesName(string value, bool showErrorMessage);

        bool IsValidChartXValues(string value, bool showErrorMessage);
        
        bool IsValidChartYValues(string value, bool showErrorMessage);
        
        bool IsValidChartZValues(string value, bool showErrorMessage);
    }
}
