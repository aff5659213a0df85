/*
 * Declares config factory delegates and an async-disposable container that gets or creates clients
 * from a supplied factory.
 */
using System;

namespace OfficeSuite.Organizer.Core.Notifications
{
    public delegate object GraphRelayApiConfigFactory();
    public delegate object GraphFirebaseConfigFactory();

    public interface IGraphNotificationsClientContainer : IAsyncDisposable
    {
        object GetOrCreate(Func<object> clientFactory);
    }
}
