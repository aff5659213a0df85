/*
 * Processes a command-line argument array for one account and returns a bool result.
 */
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Organizer.App.Core
{
    public interface ICommandLineArgumentsHandler
    {
        bool HandleArguments(IAccount account, string[] arguments);
    }
}
