namespace OfficeSuite.Organizer.Wpf.Core;

/// <summary>
/// Marks the Organizer's main window, the window that the program's commands are run in.
/// </summary>
public interface ICommandWindow
{
}
