namespace OfficeSuite.Organizer.Core.Sync.Commands
{
    /// <summary>
    /// Any command that a command bus hands to its mapped handler.
    /// </summary>
    public interface ICommandBase
    {
    }

    /// <summary>
    /// A command whose handler returns no result.
    /// </summary>
    public interface ICommand : ICommandBase
    {
    }

    /// <summary>
    /// A command whose handler returns a TResult.
    /// </summary>
    public interface ICommand<TResult> : ICommand
    {
    }
}
