/*
 * Represents a zoom setting as a percentage paired with display text, where four negative sentinel
 * percents stand for the named modes. CreateFrom returns the shared instance for those and builds
 * a formatted value otherwise; equality compares Percent only.
 */
using QuareFen.Localization.Resources;

namespace MiraLor.Settings;
public class ZoomValue
{
    public int Percent { get; private set; }

    public string Localization { get; private set; }

    /// <summary>
    /// Example: CreateFrom(-3) returns FitPage itself, while CreateFrom(150) builds a new value
    /// whose text is ZoomLevel_Percent formatted with 150.
    /// </summary>
    public static ZoomValue CreateFrom(int percent)
    {
        if (percent == Automatic.Percent)
            return Automatic;

        if (percent == ActualSize.Percent)
            return ActualSize;

        if (percent == FitPage.Percent)
            return FitPage;

        if (percent == FitWidth.Percent)
            return FitWidth;

        return new ZoomValue(string.Format(SharedStrings.ZoomLevel_Percent, percent), percent);
    }

    private ZoomValue(string localization, int percent)
    {
        Localization = localization;
        Percent = percent;
    }

    /// <summary>
    /// Values with the same percent are equal even if their text differs; a null or non-ZoomValue
    /// argument compares an int with a null int?, which gives false.
    /// </summary>
    public override bool Equals(object? obj)
        => Percent == (obj as ZoomValue)?.Percent;

    public override int GetHashCode()
        => HashCode.Combine(Percent);

    public override string ToString()
        => Localization;

    /// <summary>
    /// These instances are declared below CreateFrom, but the static initializers run before any
    /// static member is used, so CreateFrom always finds them set.
    /// </summary>
    public static readonly ZoomValue Automatic 
        = new ZoomValue(QuareFen.Localization.Resources.SharedStrings.ZoomLevel_Automatic, -1);
    public static readonly ZoomValue ActualSize 
        = new ZoomValue(SharedStrings.ZoomLevel_ActualSize, -2);
    public static readonly ZoomValue FitPage
        = new ZoomValue(SharedStrings.ZoomLevel_FitPage, -3);
    public static readonly ZoomValue FitWidth 
        = new ZoomValue(SharedStrings.ZoomLevel_FitWidth, -4);
}
