using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Organizer.Core.Sync.CommandHandlers
{
    /// <summary>
    /// Any handler, whatever its command and context.
    /// </summary>
    public interface ICommandHandler
    {
    }

    /// <summary>
    /// A handler of TCommand: the type that a command-to-handler map may pair with it.
    /// </summary>
    public interface ICommandHandlerBase<in TCommand> where TCommand : ICommandBase
    {
    }
}
