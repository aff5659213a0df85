/*
 * Handles command-line arguments for an account and returns whether they were handled.
 */
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Organizer.App.Core;

public interface ICommandLineArgumentsHandler
{
	bool HandleArguments(IAccount account, string[] arguments);
}
