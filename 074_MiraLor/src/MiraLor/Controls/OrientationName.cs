/*
 * Maps an axis orientation to its localized axis name, returning an empty string for any
 * orientation other than horizontal, vertical or depth.
 */
using DocumentLibrary;
using OfficeSuite.Localization.Resources;

namespace MiraLor.Controls
{
    internal class OrientationName
    {
        public static string GetName(ChartElementInformation.Orientation orientation)
        {
            switch (orientation)
            {
                case ChartElementInformation.Orientation.Horizontal:
                    return OfficeStrings.chart_horizontal_axis;
                case ChartElementInformation.Orientation.Vertical:
                    return OfficeStrings.chart_vertical_axis;
                case ChartElementInformation.Orientation.Depth:
                    return OfficeStrings.chart_depth_axis;
                default:
                    // Unlisted orientations yield an empty name rather than an exception.
                    return string.Empty;
            }
        }
    }
}
