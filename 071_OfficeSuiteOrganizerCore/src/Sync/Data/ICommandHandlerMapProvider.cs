/*
 * Enumerates command-handler maps and looks up the handler type for a command type.
 */
using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Core.Sync.Data
{
    public interface ICommandHandlerMapProvider : IEnumerable<CommandHandlerMap>
    {
        Type GetHandlerForCommand(Type commandType);
    }
}
