/*
 * Display unit settings: a support flag, a built-in unit as an int or a custom unit string,
 * selection flags and label visibility.
 */
namespace MiraLor.Controls
{
    public interface IDisplayUnitsProperties
    {
        bool SupportsDisplayUnits { get; }

        int BuiltInUnit { get; set; }

        string CustomUnit { get; set; }

        bool IsUsingBuiltInDisplayUnits { get; set; }

        bool IsUsingCustomDisplayUnits { get; set; }

        bool ShowDisplayUnitsLabel { get; set; }

        bool HasDisplayUnits { get; set; }
    }
}
