/*
 * Splits dispatching tasks by result: ICommand tasks expose a plain Task, and ICommand<TResult>
 * tasks expose Task<TResult>. Both are covariant in the command type.
 */
using OfficeSuite.Organizer.Core.Sync.Commands;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Sync.Dispatching
{
    public interface ICommandTask<out TBaseCommand> : IBaseCommandTask<TBaseCommand> where TBaseCommand : ICommand
    {
        Task Task { get; }
    }

    public interface ICommandTask<out TBaseCommand, TResult> : IBaseCommandTask<TBaseCommand> where TBaseCommand : ICommand<TResult>
    {
        Task<TResult> Task { get; }
    }
}
