/*
 * Major and minor axis units as strings, each with a not-auto flag, a reset command and a support
 * switch.
 */
using System.Windows.Input;

namespace MiraLor.Controls;

public interface IUnitsProperties
{
    bool SupportsUnits { get; }

    string MajorUnit { get; set; }

    bool IsMajorUnitNotAuto { get; }

    ICommand ResetMajorUnitCommand { get; }

    string MinorUnit { get; set; }

    bool IsMinorUnitNotAuto { get; }

    ICommand ResetMinorUnitCommand { get; }
}
