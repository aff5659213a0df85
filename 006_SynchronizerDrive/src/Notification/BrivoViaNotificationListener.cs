/*
 * Subscribes to one PubNub channel as soon as it is constructed and turns incoming file messages
 * into NotificationReceived events. Each raw message is parsed by MessageProcessor, and its action
 * and file flag are mapped to a NotificationAction. Status callbacks for subscribe and unsubscribe
 * operations drive IsConnected. ConnectedChanged is raised only when the stored state actually
 * flips, because the state is swapped atomically.
 */
using System;
using System.Threading;
using QuareFen.Core.Contracts.Interfaces;
using PubnubApi;
using Synchronizer.Common;
using Synchronizer.Common.EventArguments;
using Synchronizer.Drive.Notification.EventArguments;


namespace Synchronizer.Drive.Notification;

public class BrivoViaNotificationListener : IBrivoViaNotificationListener
{
    /// <summary>
    /// These are ints rather than a bool because Interlocked.Exchange swaps an int field.
    /// </summary>
    private const int NotConnected = 0;
    private const int Connected    = 1;

    private readonly MessageProcessor processor;
    private          ILogger          logger;
    private          Pubnub           pubnub;
    private          string           chanel;
    /// <summary>
    /// Volatile because the getter reads it without a lock while PubNub callbacks write it.
    /// </summary>
    private volatile int              connectedState;

    public BrivoViaNotificationListener(IListenerConfiguration config, ILogger logger, IPubnubLog pubNubLog)
    {
        this.logger = logger;
        // Starting disconnected means the first connected status raises ConnectedChanged.
        connectedState = NotConnected;

        PNConfiguration pnConfiguration = new PNConfiguration();
        pnConfiguration.SubscribeKey = config.SubscribeKey;
        pnConfiguration.Uuid = config.Uuid;
        pnConfiguration.LogVerbosity = PNLogVerbosity.BODY;
        pnConfiguration.ReconnectionPolicy = PNReconnectionPolicy.LINEAR;
        pnConfiguration.PubnubLog = pubNubLog;

        pubnub = new Pubnub(pnConfiguration);
        chanel = config.GetChanel();
        processor = new MessageProcessor();
        // Subscribing here means messages can start arriving as soon as the constructor finishes.
        Subscribe();
    }

    public event EventHandler<ConnectedChangedEventArgs> ConnectedChanged;
    public event EventHandler<PushInfoEventArg>          NotificationReceived;

    public bool IsConnected
    {
        get => connectedState == Connected;
        // Every call is logged, but the event fires only on a real change. Two Connected statuses
        // in a row swap out 0 and then 1, so only the first raises ConnectedChanged.
        private set
        {
            var state = value ? "Connected" : "Disconnected";
            logger.LogInfo($"PubNub connection status changing to: {state}");

            if (value)
            {
                if (Interlocked.Exchange(ref connectedState, Connected) == NotConnected)
                {
                    OnConnectedChanged(new ConnectedChangedEventArgs(true));
                }
            }
            else
            {
                if (Interlocked.Exchange(ref connectedState, NotConnected) == Connected)
                {
                    OnConnectedChanged(new ConnectedChangedEventArgs(false));
                }
            }
        }
    }

    protected virtual void OnConnectedChanged(ConnectedChangedEventArgs args)
    {
        // Handlers run on whichever thread delivered the PubNub status callback.
        ConnectedChanged?.Invoke(this, args);
    }

    protected virtual void OnNotificationReceived(PushInfoEventArg args)
    {
        NotificationReceived?.Invoke(this, args);
    }

    /// <summary>
    /// A null from the processor, or an action not listed below, raises nothing. restoreVersion
    /// always maps to a file action, whatever the File flag says.
    /// </summary>
    private void ProcessMessage(PNMessageResult<object> messageResult)
    {
        try
        {
            var rawMessage = messageResult.Message.ToString();
            var filePushInfo = processor.Process(rawMessage);
            if (filePushInfo != null)
            {
                NotificationAction? actionParsed = null;
                switch (filePushInfo.Action)
                {
                    case "create":
                        actionParsed = filePushInfo.File ? NotificationAction.FileCreatedOrChanged : NotificationAction.DirectoryCreated;
                        break;
                    case "share":
                        actionParsed = filePushInfo.File ? NotificationAction.FileShareChanged : NotificationAction.DirectoryShareChanged;
                        break;
                    case "delete":
                        actionParsed = filePushInfo.File ? NotificationAction.FileDeleted : NotificationAction.DirectoryDeleted;
                        break;
                    case "rename":
                        actionParsed = filePushInfo.File ? NotificationAction.FileRenamed : NotificationAction.DirectoryRenamed;
                        break;
                    case "copy":
                        actionParsed = filePushInfo.File ? NotificationAction.FileCopied : NotificationAction.DirectoryCopied;
                        break;
                    case "move":
                        actionParsed = filePushInfo.File ? NotificationAction.FileMoved : NotificationAction.DirectoryMoved;
                        break;
                    case "restoreVersion":
                        actionParsed = NotificationAction.FileVersionRestored;
                        break;
                    //We ignore createThumb
                }

                if (actionParsed != null)
                {
                    var arg = new PushInfoEventArg
                    (filePushInfo.Entry,
                        filePushInfo.SrcParent,
                        filePushInfo.DstParent,
                        actionParsed.Value,
                        filePushInfo.Metadata.WriteOpsCount,
                        filePushInfo.Metadata.OldName);

                    OnNotificationReceived(arg);
                }
            }
        }
        catch (Exception ex)
        {
            // The exception is logged and not rethrown, so one bad message stays out of the PubNub
            // callback and later messages are still handled.
            logger.LogError(ex);
        }
    }

    private void Subscribe()
    {
        // The three callbacks, in order, handle messages, presence and status.
        SubscribeCallback listener = new SubscribeCallbackExt
                (
                    (pubnubObj, messageResult) =>
                    {
                        if(messageResult!=null)
                        {
                            ProcessMessage(messageResult);
                        }
                    },

                    (_, _) =>
                    {
                        // Ignore presence events
                    },

                    (pubnubObj, statusResult) =>
                    {
                        StatusCallback(pubnubObj, statusResult);
                    });
        pubnub.AddListener(listener);
        pubnub.Subscribe<string>().Channels(new[] { chanel }).Execute();
    }

    private void StatusCallback(Pubnub pubnub, PNStatus status)
    {
        logger.LogInfo(
            $"PubNub status callback | Operation: {status.Operation}, Category: {status.Category}, Error:{status.Error}, Error Information:{status.ErrorData?.Information}, Status Code:{status.StatusCode}, Origin:{status.Origin}, Uuid:{status.Uuid}");
        // Every status is logged first. A connected or reconnected status that carries an error
        // leaves the state unchanged, network issues and disconnects set it to false, and statuses
        // from other operations or categories are ignored.
        switch (status.Operation)
        {
            case PNOperationType.PNSubscribeOperation:
            case PNOperationType.PNUnsubscribeOperation:
                switch (status.Category)
                {
                    case PNStatusCategory.PNConnectedCategory:
                        if (status.Error) return;
                        IsConnected = true;
                        break;
                    case PNStatusCategory.PNReconnectedCategory:
                        if (status.Error) return;
                        IsConnected = true;
                        break;
                    case PNStatusCategory.PNNetworkIssuesCategory:
                        IsConnected = false;
                        break;
                    case PNStatusCategory.PNDisconnectedCategory:
                    case PNStatusCategory.PNUnexpectedDisconnectCategory:
                        IsConnected = false;
                        break;
                    default:
                        break;
                }

                break;
            default:
                break;
        }
    }
}
