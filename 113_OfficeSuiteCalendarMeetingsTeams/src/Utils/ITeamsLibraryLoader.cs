/*
 * Abstracts attempting to load a library by DLL name, returning success.
 */
using OfficeSuite.Calendar.Meetings.Teams.Utils;

namespace OfficeSuite.Calendar.Meetings.Teams.Utils
{
    internal interface ITeamsLibraryLoader
    {
        bool TryLoadLibrary(string dllName);
    }
}
