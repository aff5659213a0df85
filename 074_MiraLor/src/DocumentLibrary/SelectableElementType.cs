/*
 * Kinds of chart parts that can be selected, from whole-chart pieces down to single points, labels
 * and legend entries.
 */
namespace DocumentLibrary
{
    public enum SelectableElementType
    {
        Invalid = -1,
        /// <summary>
        /// ChartTitle starts at 0 and the rest count up to TrendlineLegendEntry at 27; -1 marks
        /// invalid.
        /// </summary>
        ChartTitle = 0,
        Legend,
        PlotArea,
        BackWall,
        SideWall,
        Floor,
        SerieLines,
        HiLowLines,
        UpBars,
        DownBars,
        DropLines,
        Serie,
        SerieDataLabels,
        ErrorBars,
        Trendline,
        TrendlineEquation,
        Axis,
        AxisTitle,
        MajorGridline,
        MinorGridline,
        DisplayUnitsLabel,
        DataTable,
        LeaderLines,
        CategoryLabels,
        DataPoint,
        DataLabel,
        SerieLegendEntry,
        TrendlineLegendEntry,
    }
}
