/*
 * Holds a settable IBusySwitch, so the switch in use can be replaced.
 */
namespace OfficeSuite.Organizer.Wpf.Core;

public interface IBusyStateController
{
    IBusySwitch BusySwitch { get; set; }
}
