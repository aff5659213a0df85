/*
 * Enumerates chart kinds with explicit values 0 to 31: column, bar, line, pie, area, scatter,
 * statistical and combination charts. Because each value is written out, reordering members does
 * not change their numbers.
 */
namespace DocumentLibrary
{
    public enum ChartStyleType
    {
        /// <summary>
        /// NoStyle is -1, below the 0-based range, so it never collides with a chart kind.
        /// </summary>
        NoStyle = -1,
        ColumnClustered = 0,
        ColumnStacked = 1,
        ColumnClustered3D = 2,
        ColumnStacked3D = 3,
        BarClustered = 4,
        BarStacked = 5,
        BarClustered3D = 6,
        BarStacked3D = 7,
        Line = 8,
        Line3D = 9,
        Pie = 10,
        Pie3D = 11,
        BarOfPie = 12,
        PieOfPie = 13,
        Doughnut = 14,
        Scatter = 15,
        Area = 16,
        Area3D = 17,
        Radar = 18,
        Surface = 19,
        Bubble = 20,
        Bubble3D = 21,
        Stock = 22,
        Treemap = 23,
        Histogram = 24,
        Waterfall = 25,
        Sunburst = 26,
        BoxWhisker = 27,
        Pareto = 28,
        Funnel = 29,
        RegionMap = 30,
        Combo = 31
    }
}
