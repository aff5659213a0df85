/*
 * Declares plain enumerations for axis orientation and chart layout type, with no behaviour of
 * their own.
 */
namespace DocumentLibrary
{
    public enum AxisOrientation
    {
        maxMin,
        minMax,
        /// <summary>
        /// MIN_VALUE and MAX_VALUE are aliases rather than extra members: they equal maxMin (0) and
        /// minMax (1).
        /// </summary>
        MIN_VALUE = maxMin,
        MAX_VALUE = minMax,
    }
    public enum ChartLayoutType
    {
        /// <summary>
        /// NoLayout is -1, so ColumnClustered is 0 and each later member counts up by one.
        /// </summary>
        NoLayout = -1,
        ColumnClustered,
        ColumnStacked,
        ColumnClustered3D,
        ColumnStacked3D,
        BarClustered,
        BarStacked,
        BarClustered3D,
        BarStacked3D,
        Line,
        Line3D,
        Pie,
        BarOfPie,
        PieOfPie,
        Doughnut,
        Scatter,
        Area,
        Radar,
        Surface,
        Bubble,
        StockHLC,
        StockOHLC,
        StockVHLC,
        StockVOHLC,
        Treemap,
        Histogram,
        Waterfall,
        Sunburst,
        BoxWhisker,
        Pareto,
        Funnel,
        RegionMap, // Region Map chart type
    }
}
