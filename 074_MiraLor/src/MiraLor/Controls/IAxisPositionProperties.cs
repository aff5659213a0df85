namespace MiraLor.Controls
{
    /// <summary>
    /// Axis position options: read-only support and editability flags, plus two settable placements
    /// on or between tick marks.
    /// </summary>
    public interface IAxisPositionProperties
    {
        bool IsCrossBetweenSupported { get; }

        bool IsCrossBetweenEditable { get; }

        bool IsAxisPositionOnTickMarks { get; set; }

        bool IsAxisPositionBetweenTickMarks { get; set; }
    }
}
