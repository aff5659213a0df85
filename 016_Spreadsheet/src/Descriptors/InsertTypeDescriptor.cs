using DocumentLibrary;
using OfficeSuite.Localization.Resources;

namespace Spreadsheet.Descriptors
{
  /// <summary>
  /// Static lookup with no state; each call reads the resource property, so names follow the
  /// current UI culture at call time.
  /// </summary>
  public static  class InsertTypeDescriptor
    {
        /// <summary>
        /// Returns the localized display name for a chart insert type, never null for the listed
        /// cases; callers should treat an empty string as "no label".
        /// </summary>
        public static string GetDescription(InsertType insertType)
        {
            switch (insertType)
            {
                case InsertType.ColumnClustered:
                    return OfficeStrings.COLUMN_CLUSTERED;
                case InsertType.ColumnStacked:
                    return OfficeStrings.COLUMN_STACKED;
                case InsertType.ColumnStackedPercent:
                    return OfficeStrings.COLUMN_STACKED_PERCENT;
                case InsertType.Column3DClustered:
                    return OfficeStrings.COLUMN_CLUSTERED_3D;
                case InsertType.Column3DStacked:
                    return OfficeStrings.COLUMN_STACKED_3D;
                case InsertType.Column3DStackedPercent:
                    return OfficeStrings.COLUMN_STACKED_PERCENT_3D;
                case InsertType.Column3D:
                    return OfficeStrings.COLUMN_3D;
                // Line, Pie, Area, Map and Histogram read from SharedStrings rather than
                // OfficeStrings, so renaming or moving those keys must be done in that resource
                // set.
                case InsertType.Line:
                    return QuareFen.Localization.Resources.SharedStrings.LINE;
                case InsertType.LineStacked:
                    return OfficeStrings.LINE_STACKED;
                case InsertType.LineStackedPercent:
                    return OfficeStrings.LINE_STACKED_PERCENT;
                case InsertType.LineMarkers:
                    return OfficeStrings.LINE_MARKERS;
                case InsertType.LineStackedMarkers:
                    return OfficeStrings.LINE_STACKED_MARKERS;
                case InsertType.LineStackedPercentMarkers:
                    return OfficeStrings.LINE_STACKED_PERCENT_MARKERS;
                case InsertType.Line3D:
                    return OfficeStrings.LINE_3D;
                case InsertType.Pie:
                    return QuareFen.Localization.Resources.SharedStrings.PIE;
                case InsertType.Pie3D:
                    return OfficeStrings.PIE_3D;
                case InsertType.PiePieOf:
                    return OfficeStrings.PIE_PIE_OF;
                case InsertType.PieBarOf:
                    return OfficeStrings.PIE_BAR_OF;
                case InsertType.Doughnut:
                    return OfficeStrings.DOUGHNUT;
                case InsertType.BarClustered:
                    return OfficeStrings.BAR_CLUSTERED;
                case InsertType.BarStacked:
                    return OfficeStrings.BAR_STACKED;
                case InsertType.BarStackedPercent:
                    return OfficeStrings.BAR_STACKED_PERCENT;
                case InsertType.Bar3DClustered:
                    return OfficeStrings.BAR_CLUSTERED_3D;
                case InsertType.Bar3DStacked:
                    return OfficeStrings.BAR_STACKED_3D;
                case InsertType.Bar3DStackedPercent:
                    return OfficeStrings.BAR_STACKED_PERCENT_3D;
                case InsertType.Area:
                    return QuareFen.Localization.Resources.SharedStrings.AREA;
                case InsertType.AreaStacked:
                    return OfficeStrings.AREA_STACKED;
                case InsertType.AreaStackedPercent:
                    return OfficeStrings.AREA_STACKED_PERCENT;
                case InsertType.Area3D:
                    return OfficeStrings.AREA_3D;
                case InsertType.Area3DStacked:
                    return OfficeStrings.AREA_STACKED_3D;
                case InsertType.Area3DStackedPercent:
                    return OfficeStrings.AREA_STACKED_PERCENT_3D;
                case InsertType.Scatter:
                    return OfficeStrings.SCATTER;
                case InsertType.ScatterLineSmoothMarkers:
                    return OfficeStrings.SCATTER_LINE_SMOOTH_MARKERS;
                case InsertType.ScatterLineSmooth:
                    return OfficeStrings.SCATTER_LINE_SMOOTH;
                case InsertType.ScatterLineStraightMarkers:
                    return OfficeStrings.SCATTER_LINE_STRAIGHT_MARKERS;
                case InsertType.ScatterLineStraight:
                    return OfficeStrings.SCATTER_LINE_STRAIGHT;
                case InsertType.Bubble:
                    return OfficeStrings.BUBBLE;
                case InsertType.Bubble3D:
                    return OfficeStrings.BUBBLE_3D;
                // Stock variants differ only by which series they need: high-low-close,
                // open-high-low-close, and the same two with a leading volume series.
                case InsertType.StockHLC:
                    return OfficeStrings.STOCK_HLC;
                case InsertType.StockOHLC:
                    return OfficeStrings.STOCK_OHLC;
                case InsertType.StockVHLC:
                    return OfficeStrings.STOCK_VHLC;
                case InsertType.StockVOHLC:
                    return OfficeStrings.STOCK_VOHLC;
                case InsertType.Surface3D:
                    return OfficeStrings.SURFACE_3D;
                case InsertType.SurfaceWireframe3D:
                    return OfficeStrings.SURFACE_WIREFRAME_3D;
                case InsertType.SurfaceContour:
                    return OfficeStrings.SURFACE_CONTOUR;
                case InsertType.SurfaceWireframeContour:
                    return OfficeStrings.SURFACE_WIREFRAME_CONTOUR;
                case InsertType.Radar:
                    return OfficeStrings.RADAR;
                case InsertType.RadarMarker:
                    return OfficeStrings.RADAR_MARKER;
                case InsertType.RadarFilled:
                    return OfficeStrings.RADAR_FILLED;
                case InsertType.Map:
                    return QuareFen.Localization.Resources.SharedStrings.MAP;
                case InsertType.Treemap:
                    return OfficeStrings.TREEMAP;
                case InsertType.Sunburst:
                    return OfficeStrings.SUNBURST;
                case InsertType.Histogram:
                    return QuareFen.Localization.Resources.SharedStrings.HISTOGRAM;
                case InsertType.Pareto:
                    return OfficeStrings.PARETO;
                case InsertType.BoxAndWhisker:
                    return OfficeStrings.BOX_AND_WHISKER;
                case InsertType.Waterfall:
                    return OfficeStrings.WATERFALL;
                case InsertType.Funnel:
                    return OfficeStrings.FUNNEL;
                // OpenHighLowClose and SparkLine deliberately get no name here, which matches the
                // default branch; adding a label for either means adding its own return before the
                // default.
                case InsertType.OpenHighLowClose:
                    return string.Empty;
                case InsertType.SparkLine:
                    return string.Empty;
                // Any enum value added later without a case here falls through to an empty name
                // rather than throwing, so a missing entry shows up as a blank label, not an
                // error.
                default:
                    return string.Empty;
            }
        }
    }
}
