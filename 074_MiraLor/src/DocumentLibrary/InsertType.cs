/*
 * Lists chart variants offered for insertion, grouped by family. Values are implicit, from 0 to
 * 58, and the FIRST and LAST aliases mark that range.
 */
namespace DocumentLibrary
{
    public enum InsertType
    {
        /// <summary>
        /// Numbering starts at 0 and climbs by one per member. It does not line up with
        /// ChartStyleType: LINE is 7 here, while Line is 8 there.
        /// </summary>
        COLUMN_CLUSTERED = 0,
        COLUMN_STACKED,
        COLUMN_STACKED_PERCENT,
        COLUMN_CLUSTERED_3D,
        COLUMN_STACKED_3D,
        COLUMN_STACKED_PERCENT_3D,
        COLUMN_3D,
        LINE,
        LINE_STACKED,
        LINE_STACKED_PERCENT,
        LINE_MARKERS,
        LINE_STACKED_MARKERS,
        LINE_STACKED_PERCENT_MARKERS,
        LINE_3D,
        PIE,
        PIE_3D,
        PIE_PIE_OF,
        PIE_BAR_OF,
        DOUGHNUT,
        BAR_CLUSTERED,
        BAR_STACKED,
        BAR_STACKED_PERCENT,
        BAR_CLUSTERED_3D,
        BAR_STACKED_3D,
        BAR_STACKED_PERCENT_3D,
        AREA,
        AREA_STACKED,
        AREA_STACKED_PERCENT,
        AREA_3D,
        AREA_STACKED_3D,
        AREA_STACKED_PERCENT_3D,
        SCATTER,
        SCATTER_LINE_SMOOTH_MARKERS,
        SCATTER_LINE_SMOOTH,
        SCATTER_LINE_STRAIGHT_MARKERS,
        SCATTER_LINE_STRAIGHT,
        BUBBLE,
        BUBBLE_3D,
        STOCK_HLC,
        STOCK_OHLC,
        STOCK_VHLC,
        STOCK_VOHLC,
        SURFACE_3D,
        SURFACE_WIREFRAME_3D,
        SURFACE_CONTOUR,
        SURFACE_WIREFRAME_CONTOUR,
        RADAR,
        RADAR_MARKER,
        RADAR_FILLED,
        MAP,
        TREEMAP,
        SUNBURST,
        HISTOGRAM,
        PARETO,
        BOX_AND_WHISKER,
        WATERFALL,
        FUNNEL,
        COMBO,
        CUSTOM,
        /// <summary>
        /// FIRST and LAST alias 0 and 58, so a loop from FIRST to LAST inclusive visits all 59
        /// variants.
        /// </summary>
        FIRST = COLUMN_CLUSTERED,
        LAST = CUSTOM
    }
}
