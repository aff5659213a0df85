/*
 * Has the same shape as ICommandLineArgumentsHandler: an account, an argument array, and a bool
 * result.
 */
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Organizer.App.Core
{
    public interface ICommandLineArgumentsHandlerFascade
    {
        bool HandleArguments(IAccount mailAccount, string[] arguments);
    }
}
