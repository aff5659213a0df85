/*
 * Runs command-line arguments through a chain of handlers. Handlers are tried in array order, and
 * the first one that returns true ends the search.
 */
using OfficeSuite.Organizer.Core;
using IApplication = OfficeSuite.Organizer.Core.IApplication;

namespace OfficeSuite.Organizer.App.Core;

public class CommandLineArgumentsHandlerFascade : ICommandLineArgumentsHandlerFascade
{
    #region Constructors

    public CommandLineArgumentsHandlerFascade(ICommandLineArgumentsHandler[] handlers)
    {
        this.handlers = handlers;
    }

    #endregion

    #region Public methods

    /// <summary>
    /// The result is false when no handler accepts the arguments, including when the array is
    /// empty. Handlers later in the array never see arguments that an earlier handler accepted.
    /// </summary>
    public bool HandleArguments(IAccount mailAccount, string[] arguments)
    {
        foreach (var handler in this.handlers)
        {
            bool success = handler.HandleArguments(mailAccount, arguments);
            if (success)
            {
                return true;
            }
        }

        return false;
    }

    #endregion

    #region Private fields

    private readonly ICommandLineArgumentsHandler[] handlers;

    #endregion
}
