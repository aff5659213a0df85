/*
 * Operation name constants for chart edits, inserts and styling, where each value equals its
 * member name, so nameof gives the same text. Being const, these strings are copied into calling
 * assemblies at compile time, so changing a value requires rebuilding those callers.
 */
namespace MiraLor.Controls
{
    public static class ChartOps
    {
        /// <summary>
        /// Element edits come first, then data edits, then insert, type-change and apply
        /// operations.
        /// </summary>
        public const string EditTickmarks = "EditTickmarks";
        public const string EditDataLabels = "EditDataLabels";
        public const string EditAxis = "EditAxis";
        public const string EditLogAxis = "EditLogAxis";
        public const string EditGridlines = "EditGridlines";
        public const string EditLegend = "EditLegend";
        public const string EditTitle = "EditTitle";
        public const string EditErrorBars = "EditErrorBars";
        public const string EditTrendline = "EditTrendline";
        public const string EditSeries = "EditSeries";
        public const string EditDataOrientation = "EditDataOrientation";
        public const string EditDataRange = "EditDataRange";
        /// <summary>
        /// The two insert names differ only by the InSheet suffix, so a comparison must match the
        /// whole string, not a prefix.
        /// </summary>
        public const string InsertChart = "InsertChart";
        public const string InsertChartInSheet = "InsertChartInSheet";
        public const string ChangeChartType = "ChangeChartType";
        public const string ApplyLayout = "ApplyLayout";
        public const string ApplyStyle = "ApplyStyle";
        public const string ApplyColors = "ApplyColors";

    }
}
