using System;
using QuareFen.Firebase.Listener.EventArguments;

namespace QuareFen.Firebase.Listener
{
    /// <summary>
    /// The updater's push listener: tells of the changes to an account's subscription that the
    /// account service pushes.
    /// </summary>
    public interface IBrivoViaNotificationListener
    {
        event EventHandler<BrivoViaSubscriptionEventArgs> SubscriptionChanged;

        void Start();

        void Stop();
    }
}
