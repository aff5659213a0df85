using System;
using Firebase.Cloud.Messaging.EventArguments;

namespace Firebase.Cloud.Messaging.Components.GcmDriver
{
    /// <summary>
    /// The push-messaging client of a program: it registers, stays connected and hands on the
    /// messages pushed to it.
    /// </summary>
    public interface IGCMClient : IDisposable
    {
        event EventHandler<MessageEventArgs> MessageReceived;

        event EventHandler Connected;

        event EventHandler Disconnected;

        void Start();

        void Stop();
    }
}
