/*
 * Event data carrying the new power mode, fixed at construction.
 */
using System;
namespace OfficeSuite.Organizer.Core.EventArguments;

public class PowerModeChangedEventArgs(PowerModes mode) : EventArgs
{
    public PowerModes Mode { get; } = mode;
}
