/*
 * Map pairs a command type with a handler type constrained to handle it, and returns the
 * registrator so that calls can chain.
 */
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.Sync.Commands;

namespace OfficeSuite.Organizer.Core.Sync.Data
{
    public interface ICommandHandlerMapRegistrator
    {
        ICommandHandlerMapRegistrator Map<TCommand, TCommandHandler>()
            where TCommand : ICommandBase
            where TCommandHandler : ICommandHandlerBase<TCommand>;
    }
}
