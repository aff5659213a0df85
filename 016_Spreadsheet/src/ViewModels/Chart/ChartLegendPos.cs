/*
 * Chart legend placements; None is zero, so an unset field holds it.
 */
namespace Spreadsheet.ViewModels.Chart
{
    public enum ChartLegendPos
    {
        None,
        Top,
        Bottom,
        Left,
        Right,
        TopRight
    }
}
