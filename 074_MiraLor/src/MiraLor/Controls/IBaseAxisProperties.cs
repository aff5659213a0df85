namespace MiraLor.Controls
{
    /// <summary>
    /// Axis settings: gridline toggles with their labels, tick and label options, reverse order,
    /// and capability flags.
    /// </summary>
    public interface IBaseAxisProperties
    {
        bool HasMajorGridLines { get; set; }

        bool HasMinorGridLines { get; set; }

        string MajorGridlinesLabel { get; }

        string MinorGridlinesLabel { get; }

        bool SupportGridlines { get; }

        /// <summary>
        /// Orientation, tick marks and label position are plain ints here, not DocumentLibrary
        /// enums such as TickMark.
        /// </summary>
        int AxisOrientation { get; set; }

        int MajorTickMarks { get; set; }

        int MinorTickMarks { get; set; }

        int TickLabelPosition { get; set; }

        bool IsReverseOrder { get; set; }

        bool IsLabelSkipSupported { get; }

        bool IsTickMarkSkipSupported { get; }

        bool IsLabelOffsetSupported { get; }
    }
}
