/*
 * Receives a window's closing event arguments through OnClosing.
 */
using OfficeSuite.Organizer.Wpf.EventArguments;

namespace OfficeSuite.Organizer.Wpf.Interfaces;

public interface ICloseNotifiable
{
    void OnClosing(WindowClosingEventArgs eventArgs);
}
