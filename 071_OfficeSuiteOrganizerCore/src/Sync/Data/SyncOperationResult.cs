using OfficeSuite.Organizer.Core.Sync.CommandHandlers;
using OfficeSuite.Organizer.Core.Sync.Enums;

namespace OfficeSuite.Organizer.Core.Sync.Data
{
    /// <summary>
    /// Represents a result from a <see cref="ICommandHandler{TCommand,TResult}"/>
    /// </summary>
    /// <typeparam name="TData">The type of <see cref="Data"/></typeparam>
    public class SyncOperationResult<TData>
    {
        /// <summary>
        /// Describes the state of a <see cref="SyncOperation"/>
        /// </summary>
        public SyncOperationState State { get; set; }

        /// <summary>
        /// The data server returns from a command execution
        /// </summary>
        public TData Data { get; set; }
    }
}
