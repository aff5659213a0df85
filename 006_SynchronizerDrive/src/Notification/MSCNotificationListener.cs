/*
 * Base for push notification listeners. Subclasses pass raw JSON to ProcessMessage and report
 * their transport state through IsConnected, and this class turns these into NotificationReceived
 * and ConnectedChanged events. A message is parsed by MessageProcessor, its action string is
 * mapped to a NotificationAction, and the event carries the entry, the parents and the metadata.
 * The connected state is an int swapped atomically, so each real change raises one event even when
 * reported from several threads. Subclasses supply Start and Stop and extend Dispose(bool).
 */
using System;

using Synchronizer.Common;
using Synchronizer.Common.EventArguments;
using Synchronizer.Drive.Notification.EventArguments;

using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

using System.Threading;

namespace Synchronizer.Drive.Notification
{
    public abstract class MSCNotificationListener
        : IMSCNotificationListener
    {
        private const int NotConnected = 0;
        private const int Connected = 1;

        private readonly MessageProcessor processor;
        private readonly ILogger logger;
        /// <summary>
        /// Stored as an int holding NotConnected or Connected so Interlocked.Exchange can swap it.
        /// Volatile makes the getter see the latest value.
        /// </summary>
        private volatile int connectedState;
        private bool disposed;

        public abstract void Start();
        public abstract void Stop();

        public MSCNotificationListener(ILogger logger)
        {
            this.connectedState = NotConnected;
            this.logger = logger;
            this.processor = new MessageProcessor();
        }

        public event EventHandler<PushInfoEventArg> NotificationReceived;
        public event EventHandler<ConnectedChangedEventArgs> ConnectedChanged;
        
        public bool IsConnected
        {
            get => this.connectedState == Connected;
            // Exchange returns the previous value, so only the call that actually flips the state
            // raises the event. Setting true twice raises one ConnectedChanged(true). Setting
            // false before ever connecting raises nothing.
            protected set
            {
                if (value)
                {
                    if (Interlocked.Exchange(ref connectedState, Connected) == NotConnected)
                    {
                        this.OnConnectedChanged(new ConnectedChangedEventArgs(true));
                    }
                }
                else if(Interlocked.Exchange(ref connectedState, NotConnected) == Connected)
                {
                    this.OnConnectedChanged(new ConnectedChangedEventArgs(false));
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                this.disposed = true;
            }
        }

        protected virtual void OnConnectedChanged(ConnectedChangedEventArgs args)
        {
            this.ConnectedChanged?.Invoke(this, args);
        }

        protected virtual void OnNotificationReceived(PushInfoEventArg args)
        {
            this.NotificationReceived?.Invoke(this, args);
        }

        /// <summary>
        /// Any exception is logged and swallowed, so a bad message never reaches the subclass's
        /// transport thread. This covers malformed JSON, a null Data, a null Metadata on a
        /// recognized action, and an exception from a handler.
        /// </summary>
        protected void ProcessMessage(string json)
        {
            try
            {
                var fileBasedPushInfo = this.processor.Process(json);

                // Null means the message was not a file-system push, and it is ignored.
                if (fileBasedPushInfo != null)
                {
                    NotificationAction? notification = null;

                    // Example: "rename" with File false gives DirectoryRenamed. "restoreVersion"
                    // maps to FileVersionRestored whatever File says. "createThumb" and any
                    // unknown action leave the value empty, so no event is raised.
                    switch (fileBasedPushInfo.Action)
                    {
                        case "create": notification = fileBasedPushInfo.File ? NotificationAction.FileCreatedOrChanged : NotificationAction.DirectoryCreated; break;
                        case "share": notification = fileBasedPushInfo.File ? NotificationAction.FileShareChanged : NotificationAction.DirectoryShareChanged; break;
                        case "delete": notification = fileBasedPushInfo.File ? NotificationAction.FileDeleted : NotificationAction.DirectoryDeleted; break;
                        case "rename": notification = fileBasedPushInfo.File ? NotificationAction.FileRenamed : NotificationAction.DirectoryRenamed; break;
                        case "copy": notification = fileBasedPushInfo.File ? NotificationAction.FileCopied : NotificationAction.DirectoryCopied; break;
                        case "move": notification = fileBasedPushInfo.File ? NotificationAction.FileMoved : NotificationAction.DirectoryMoved; break;
                        case "restoreVersion": notification = NotificationAction.FileVersionRestored; break;
                        case "createThumb": break;
                    }

                    if (notification.HasValue)
                    {
                        // Handlers run synchronously inside the try, so a handler that throws is
                        // logged here too.
                        var eventArg = new PushInfoEventArg(
                            fileBasedPushInfo.Entry,
                            fileBasedPushInfo.SrcParent,
                            fileBasedPushInfo.DstParent,
                            notification.Value,
                            fileBasedPushInfo.Metadata.WriteOpsCount,
                            fileBasedPushInfo.Metadata.OldName);

                        this.OnNotificationReceived(eventArg);
                    }
                }
            }
            catch (Exception e)
            {
                this.logger.LogError(e);
            }
        }
    }
}
