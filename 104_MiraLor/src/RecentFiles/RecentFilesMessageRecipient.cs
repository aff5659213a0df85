/*
 * Routes three kinds of recent-file messages from the messenger to the recorder. The constructor
 * registers this instance for each payload type. Each explicit Receive forwards its payload's
 * fields to the matching Record call without awaiting it, and hands the task to Forget with the
 * logger.
 */
using CommunityToolkit.Mvvm.Messaging;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.PubSubEvents;

namespace MiraLor.RecentFiles;

public class RecentFilesMessageRecipient :
    IRecipient<DriveRecentPayload>,
    IRecipient<LocalRecentPayload>,
    IRecipient<SharedLinkRecentPayload>
{
    private readonly IRecentFilesRecorder recorder;
    private readonly ILogger logger;

    /// <summary>
    /// Registration happens here, so the instance receives messages as soon as it is built; the
    /// messenger itself is not kept.
    /// </summary>
    public RecentFilesMessageRecipient(IMessenger messenger, IRecentFilesRecorder recorder, ILogger logger)
    {
        ArgumentNullException.ThrowIfNull(messenger);

        this.recorder = recorder ?? throw new ArgumentNullException(nameof(recorder));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));

        messenger.Register<DriveRecentPayload>(this);
        messenger.Register<LocalRecentPayload>(this);
        messenger.Register<SharedLinkRecentPayload>(this);
    }

    void IRecipient<DriveRecentPayload>.Receive(DriveRecentPayload message)
    {
        recorder.RecordDriveFileAsync(message.FileId).Forget(logger);
    }

    void IRecipient<LocalRecentPayload>.Receive(LocalRecentPayload message)
    {
        recorder.RecordLocalFileAsync(message.FilePath).Forget(logger);
    }

    void IRecipient<SharedLinkRecentPayload>.Receive(SharedLinkRecentPayload message)
    {
        recorder.RecordSharedLinkAsync(
            message.FileId,
            message.FileName,
            message.OwnerName,
            message.Access).Forget(logger);
    }
}
