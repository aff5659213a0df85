/*
 * Declares enumerations for chart settings: legend and data-label placement, axis tick marks, axis
 * side and kind, and chart type. No member sets an explicit value, so each takes its zero-based
 * position as its integer, and inserting or reordering members changes those integers.
 */
namespace ExcelLibInterop
{
    public enum ChartLegendPos
    {
        /// <summary>
        /// None is 0, which is also the default value of an uninitialized ChartLegendPos.
        /// </summary>
        None,
        Top,
        Bottom,
        Left,
        Right,
        /// <summary>
        /// TopRight follows Right, so its value is 5.
        /// </summary>
        TopRight
    }

    public enum ChartDataLabelPos
    {
        Center,
        Left,
        Right,
        Above,
        Below,
        InsideEnd,
        InsideBase,
        OutsideEnd,
        BestFit
    }

    public enum ChartTickmarksType
    {
        None,
        Inside,
        Outside,
        Cross
    }

    public enum AxisPosUI
    {
        Bottom,
        Left,
        Top,
        Right
    }

    public enum AxisTypeUI
    {
        /// <summary>
        /// Value is 0 and Category is 1.
        /// </summary>
        Value,
        Category
    }

    public enum ChartTypeUI
    {
        ctuColumn,
        ctuColumnStacked,
        ctuColumnStacked100,
        ctuColumn3D,
        ctuColumn3DStacked,
        ctuColumn3DStacked100,
        ctuColumn3DDepth,
        ctuBar,
        ctuBarStacked,
        ctuBarStacked100,
        ctuBar3D,
        ctuBar3DStacked,
        ctuBar3DStacked100,
        ctuLine,
        ctuLineStacked,
        ctuLineStacked100,
        ctuLineMarker,
        ctuLineStackedMarker,
        ctuLineStacked100Marker,
        ctuArea,
        ctuAreaStacked,
        ctuAreaStacked100,
        ctuPie,
        ctuPie3D,
        ctuDoughnut,
        ctuPieOfPie,
        ctuBarOfPie,
        ctuScatterMarker,
        ctuScatterLine,
        ctuScatterLineMarker,
        ctuBubble,
        ctuBubble3D,
        ctuStockHLC,
        ctuStockOHLC,
        ctuRadarStandard,
        ctuRadarMarker,
        ctuRadarFilled,
        ctuWaterfall,
        ctuFunnel,
        /// <summary>
        /// ctuUnknown is the last of forty members, so its value is 39.
        /// </summary>
        ctuUnknown
    }
}
