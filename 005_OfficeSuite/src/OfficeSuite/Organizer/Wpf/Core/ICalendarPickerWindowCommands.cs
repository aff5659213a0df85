/*
 * Exposes one composite command for creating a calendar folder from a calendar picker.
 */
using Prism.Commands;

namespace OfficeSuite.Organizer.Wpf.Core;

public interface ICalendarPickerWindowCommands
{
    CompositeCommand NewCalendarFolder { get; }
}
