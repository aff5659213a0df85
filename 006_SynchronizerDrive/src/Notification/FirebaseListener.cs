/*
 * Passes messages from a GCMClient to the shared notification handling and mirrors the client's
 * connection events into IsConnected. The event handlers are attached in the constructor and
 * detached on Dispose. Start and Stop only post the client's Start or Stop to the sequenced task
 * runner, so the client work runs later on that runner, while the started flag changes at once on
 * the calling thread. Calling Start twice, or Stop while stopped, throws
 * InvalidOperationException; any call after disposal throws ObjectDisposedException.
 */
using System;
using Firebase.Cloud.Messaging.Base;
using Firebase.Cloud.Messaging.Components.GcmDriver;
using Firebase.Cloud.Messaging.EventArguments;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

namespace Synchronizer.Drive.Notification
{
    public class FirebaseListener : MSCNotificationListener
    {
        private readonly GCMClient gcmClient;
        private readonly SequencedTaskRunner taskRunner;
        private readonly ILogger logger;

        private bool disposed;
        /// <summary>
        /// Tracks what was requested, not the client's real state: it is already true before the
        /// posted gcmClient.Start has run.
        /// </summary>
        private bool started;

        public FirebaseListener(GCMClient gcmClient, SequencedTaskRunner taskRunner, ILogger logger)
            : base(logger)
        {
            this.logger = logger;
            this.gcmClient = gcmClient;
            this.taskRunner = taskRunner;

            this.gcmClient.Connected += this.GcmClientConnected;
            this.gcmClient.Disconnected += this.GcmClientDisconnected;
            this.gcmClient.MessageReceived += this.GcmClientMessageReceived;
        }

        public override void Start()
        {
            this.ThrowIfDisposed($"Trying to start {nameof(FirebaseListener)} after it was disposed");
            this.ThrowIfStarted();

            this.started = true;

            this.taskRunner.Post(() =>
            {
                this.gcmClient.Start();
            });
        }

        public override void Stop()
        {
            this.ThrowIfDisposed($"Trying to stop {nameof(FirebaseListener)} after it was disposed");
            this.ThrowIfStopped();

            this.taskRunner.Post(() =>
            {
                this.gcmClient.Stop();
            });

            this.started = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    this.gcmClient.Connected -= this.GcmClientConnected;
                    this.gcmClient.Disconnected -= this.GcmClientDisconnected;
                    this.gcmClient.MessageReceived -= this.GcmClientMessageReceived;

                    // Runs before disposed is set, because Stop throws once the listener counts as
                    // disposed. The handlers are removed first, so the client's later events no
                    // longer reach this listener.
                    if (this.started)
                    {
                        this.Stop();
                    }
                }

                this.disposed = true;
                base.Dispose(disposing);
            }
        }

        private void GcmClientDisconnected(object sender, EventArgs e)
        {
            this.logger.LogInfo("GCMClient connection status changing to: Disconnected");
            // The base setter raises ConnectedChanged only when the state really changes, so
            // repeated Disconnected events cause no duplicate notifications.
            this.IsConnected = false;
        }

        private void GcmClientConnected(object sender, EventArgs e)
        {
            this.logger.LogInfo("GCMClient connection status changing to: Connected");
            this.IsConnected = true;
        }

        private void GcmClientMessageReceived(object sender, MessageEventArgs e)
        {
            // The message is raw JSON. ProcessMessage logs parsing and handler errors instead of
            // throwing them back into the client's event.
            this.ProcessMessage(e.Message);
        }

        private void ThrowIfDisposed(string message)
        {
            if (this.disposed)
            {
                throw new ObjectDisposedException(message);
            }
        }

        private void ThrowIfStopped()
        {
            if (!this.started)
            {
                throw new InvalidOperationException("already stopped");
            }
        }

        private void ThrowIfStarted()
        {
            if (this.started)
            {
                throw new InvalidOperationException("already stared");
            }
        }
    }
}
