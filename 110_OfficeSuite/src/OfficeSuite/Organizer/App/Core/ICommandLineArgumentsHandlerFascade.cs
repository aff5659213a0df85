/*
 * Same shape as ICommandLineArgumentsHandler: takes a mail account and the arguments, and returns
 * whether they were handled.
 */
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Organizer.App.Core;

public interface ICommandLineArgumentsHandlerFascade
{
	bool HandleArguments(IAccount mailAccount, string[] arguments);
}
