/*
 * A window with a settable busy flag and a read-only IBusySwitch.
 */
namespace OfficeSuite.Organizer.Wpf.Core;

public interface IBusyWindow
{
    bool IsBusy { get; set; }

    IBusySwitch BusySwitch { get; }
}
