namespace Synchronizer.Core.Synchronization
{
    /// <summary>
    /// Creates the commands of a sync run in both directions, for one sync user.
    /// </summary>
    public interface ICommandsFactory : IIncomingCommandsFactory, IOutgoingCommandsFactory
    {
    }
}
