/*
 * Turns a chart InsertType value into the localized label shown for it, so callers can display
 * chart choices without knowing resource key names. The single static method is a flat switch with
 * one case per chart variant, grouped by family: column, line, pie and doughnut, bar, area,
 * scatter, bubble, stock, surface, radar, then the map, hierarchy and statistical charts. Most
 * labels come from OfficeStrings under a key spelled like the enum member. The base line, pie,
 * area, map and histogram labels come from SharedStrings under QuareFen.Localization.Resources
 * instead. Values without a case yield an empty string rather than an exception.
 */
using DocumentLibrary;
using OfficeSuite.Localization.Resources;

namespace Spreadsheet.Descriptors
{
  /// <summary>
  /// Holds no fields, so the result depends only on the argument passed in and calls need no
  /// instance or setup order.
  /// </summary>
  public static  class InsertTypeDescriptor
    {
        /// <summary>
        /// Each case returns directly, with no fall-through or shared variable; for example
        /// InsertType.PIE_3D returns OfficeStrings.PIE_3D, and InsertType.PIE returns
        /// SharedStrings.PIE.
        /// </summary>
        public static string GetDescription(InsertType insertType)
        {
            // A new InsertType member needs its own case here, otherwise it reaches the default
            // branch and gets an empty label without any error.
            switch (insertType)
            {
                case InsertType.COLUMN_CLUSTERED:
                    return OfficeStrings.COLUMN_CLUSTERED;
                case InsertType.COLUMN_STACKED:
                    return OfficeStrings.COLUMN_STACKED;
                case InsertType.COLUMN_STACKED_PERCENT:
                    return OfficeStrings.COLUMN_STACKED_PERCENT;
                case InsertType.COLUMN_CLUSTERED_3D:
                    return OfficeStrings.COLUMN_CLUSTERED_3D;
                case InsertType.COLUMN_STACKED_3D:
                    return OfficeStrings.COLUMN_STACKED_3D;
                case InsertType.COLUMN_STACKED_PERCENT_3D:
                    return OfficeStrings.COLUMN_STACKED_PERCENT_3D;
                case InsertType.COLUMN_3D:
                    return OfficeStrings.COLUMN_3D;
                case InsertType.LINE:
                    // The plain line label is read from SharedStrings, while the stacked, percent,
                    // marker and 3-D line variants below use OfficeStrings, so editing one
                    // resource set does not rename the whole family.
                    return QuareFen.Localization.Resources.SharedStrings.LINE;
                case InsertType.LINE_STACKED:
                    return OfficeStrings.LINE_STACKED;
                case InsertType.LINE_STACKED_PERCENT:
                    return OfficeStrings.LINE_STACKED_PERCENT;
                case InsertType.LINE_MARKERS:
                    return OfficeStrings.LINE_MARKERS;
                case InsertType.LINE_STACKED_MARKERS:
                    return OfficeStrings.LINE_STACKED_MARKERS;
                case InsertType.LINE_STACKED_PERCENT_MARKERS:
                    return OfficeStrings.LINE_STACKED_PERCENT_MARKERS;
                case InsertType.LINE_3D:
                    return OfficeStrings.LINE_3D;
                case InsertType.PIE:
                    // As with LINE, the base pie label comes from SharedStrings while PIE_3D,
                    // PIE_PIE_OF and PIE_BAR_OF use OfficeStrings.
                    return QuareFen.Localization.Resources.SharedStrings.PIE;
                case InsertType.PIE_3D:
                    return OfficeStrings.PIE_3D;
                case InsertType.PIE_PIE_OF:
                    return OfficeStrings.PIE_PIE_OF;
                case InsertType.PIE_BAR_OF:
                    return OfficeStrings.PIE_BAR_OF;
                // Doughnut sits among the pie cases but has its own OfficeStrings key rather than
                // sharing a pie label.
                case InsertType.DOUGHNUT:
                    return OfficeStrings.DOUGHNUT;
                case InsertType.BAR_CLUSTERED:
                    return OfficeStrings.BAR_CLUSTERED;
                case InsertType.BAR_STACKED:
                    return OfficeStrings.BAR_STACKED;
                case InsertType.BAR_STACKED_PERCENT:
                    return OfficeStrings.BAR_STACKED_PERCENT;
                case InsertType.BAR_CLUSTERED_3D:
                    return OfficeStrings.BAR_CLUSTERED_3D;
                case InsertType.BAR_STACKED_3D:
                    return OfficeStrings.BAR_STACKED_3D;
                case InsertType.BAR_STACKED_PERCENT_3D:
                    return OfficeStrings.BAR_STACKED_PERCENT_3D;
                case InsertType.AREA:
                    // AREA follows the same split: SharedStrings for the base label, OfficeStrings
                    // for the stacked and 3-D variants.
                    return QuareFen.Localization.Resources.SharedStrings.AREA;
                case InsertType.AREA_STACKED:
                    return OfficeStrings.AREA_STACKED;
                case InsertType.AREA_STACKED_PERCENT:
                    return OfficeStrings.AREA_STACKED_PERCENT;
                case InsertType.AREA_3D:
                    return OfficeStrings.AREA_3D;
                case InsertType.AREA_STACKED_3D:
                    return OfficeStrings.AREA_STACKED_3D;
                case InsertType.AREA_STACKED_PERCENT_3D:
                    return OfficeStrings.AREA_STACKED_PERCENT_3D;
                // Unlike line, pie and area, the base SCATTER label is an OfficeStrings entry, as
                // is every scatter variant.
                case InsertType.SCATTER:
                    return OfficeStrings.SCATTER;
                case InsertType.SCATTER_LINE_SMOOTH_MARKERS:
                    return OfficeStrings.SCATTER_LINE_SMOOTH_MARKERS;
                case InsertType.SCATTER_LINE_SMOOTH:
                    return OfficeStrings.SCATTER_LINE_SMOOTH;
                case InsertType.SCATTER_LINE_STRAIGHT_MARKERS:
                    return OfficeStrings.SCATTER_LINE_STRAIGHT_MARKERS;
                case InsertType.SCATTER_LINE_STRAIGHT:
                    return OfficeStrings.SCATTER_LINE_STRAIGHT;
                case InsertType.BUBBLE:
                    return OfficeStrings.BUBBLE;
                case InsertType.BUBBLE_3D:
                    return OfficeStrings.BUBBLE_3D;
                case InsertType.STOCK_HLC:
                    return OfficeStrings.STOCK_HLC;
                case InsertType.STOCK_OHLC:
                    return OfficeStrings.STOCK_OHLC;
                case InsertType.STOCK_VHLC:
                    return OfficeStrings.STOCK_VHLC;
                case InsertType.STOCK_VOHLC:
                    return OfficeStrings.STOCK_VOHLC;
                case InsertType.SURFACE_3D:
                    return OfficeStrings.SURFACE_3D;
                case InsertType.SURFACE_WIREFRAME_3D:
                    return OfficeStrings.SURFACE_WIREFRAME_3D;
                case InsertType.SURFACE_CONTOUR:
                    return OfficeStrings.SURFACE_CONTOUR;
                case InsertType.SURFACE_WIREFRAME_CONTOUR:
                    return OfficeStrings.SURFACE_WIREFRAME_CONTOUR;
                case InsertType.RADAR:
                    return OfficeStrings.RADAR;
                case InsertType.RADAR_MARKER:
                    return OfficeStrings.RADAR_MARKER;
                case InsertType.RADAR_FILLED:
                    return OfficeStrings.RADAR_FILLED;
                case InsertType.MAP:
                    // MAP and HISTOGRAM are the only cases after RADAR_FILLED that read from
                    // SharedStrings; TREEMAP, SUNBURST, PARETO, BOX_AND_WHISKER, WATERFALL and
                    // FUNNEL use OfficeStrings.
                    return QuareFen.Localization.Resources.SharedStrings.MAP;
                case InsertType.TREEMAP:
                    return OfficeStrings.TREEMAP;
                case InsertType.SUNBURST:
                    return OfficeStrings.SUNBURST;
                case InsertType.HISTOGRAM:
                    return QuareFen.Localization.Resources.SharedStrings.HISTOGRAM;
                case InsertType.PARETO:
                    return OfficeStrings.PARETO;
                case InsertType.BOX_AND_WHISKER:
                    return OfficeStrings.BOX_AND_WHISKER;
                case InsertType.WATERFALL:
                    return OfficeStrings.WATERFALL;
                case InsertType.FUNNEL:
                    return OfficeStrings.FUNNEL;
                // Any value without a case lands here, including a number cast to InsertType that
                // names no member, so callers can test for an empty string; no exception is
                // thrown.
                default:
                    return string.Empty;
            }
        }
    }
}
