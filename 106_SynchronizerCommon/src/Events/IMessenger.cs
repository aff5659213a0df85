namespace Synchronizer.Common.Events;

/// <summary>
/// The synchroniser app's message bus: one object through which its parts both publish events and
/// subscribe to them.
/// </summary>
public interface IMessenger : IPublisher, ISubscriber
{
}
