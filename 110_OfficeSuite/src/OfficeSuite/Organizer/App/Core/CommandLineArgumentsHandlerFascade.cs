/*
 * Tries each command-line handler in array order with the same account and arguments, and stops at
 * the first one that reports success. It returns false when none does, which includes an empty
 * array.
 */
namespace OfficeSuite.Organizer.App.Core
{
    using OfficeSuite.Organizer.Core;

    public class CommandLineArgumentsHandlerFascade : ICommandLineArgumentsHandlerFascade
    {
        private readonly ICommandLineArgumentsHandler[] handlers;

        public CommandLineArgumentsHandlerFascade(ICommandLineArgumentsHandler[] handlers)
        {
            this.handlers = handlers;
        }

        public bool HandleArguments(IAccount mailAccount, string[] arguments)
        {
            foreach (var commandLineArgumentsHandler in handlers)
            {
                // The order of the array sets precedence, so a later handler never sees arguments
                // that an earlier one accepted.
                if (commandLineArgumentsHandler.HandleArguments(mailAccount, arguments))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
