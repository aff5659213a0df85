using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Calendar.Core.Interfaces;

/// <summary>
/// Creates the folders that a calendar account needs in its store.
/// </summary>
public interface ICalendarFolderStructure : IFolderStructure
{
}
