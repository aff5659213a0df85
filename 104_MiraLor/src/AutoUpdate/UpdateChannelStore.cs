/*
 * Persists the update channel in the install data registries and tells other processes when it
 * changes. A successful write updates the tag manager's beta flag, then broadcasts a message code;
 * receiving that code raises UpdateChannelChanged.
 */
using System;
using QuareFen.Configuration.Installer;
using QuareFen.Windows.Threading;
using MiraLor.TagManager.Providers;

namespace MiraLor.AutoUpdate;

public class UpdateChannelStore : IUpdateChannelStore, IUpdateChannel
{
    /// <summary>
    /// The message code that is both sent and matched on the cross-process broadcaster.
    /// </summary>
    private const long UpdateChannelChangedMessage = 3L;

    private readonly ICrossProcessDataBroadcaster updateChannelBroadcaster;
    private readonly IInstallDataRegistries installDataRegistries;
    private readonly ITagManagerSetup tagManagerSetup;

    public UpdateChannelStore(
        ICrossProcessDataBroadcaster updateChannelBroadcaster,
        IInstallDataRegistries installDataRegistries,
        ITagManagerSetup tagManagerSetup)
    {
        // Only the broadcaster is null-checked; the other two dependencies fail later, on first
        // use.
        this.updateChannelBroadcaster = updateChannelBroadcaster ?? throw new ArgumentNullException(nameof(updateChannelBroadcaster));
        this.installDataRegistries = installDataRegistries;
        this.tagManagerSetup = tagManagerSetup;

        // Subscribed at construction so that changes broadcast by other processes are heard.
        updateChannelBroadcaster.MessageReceived += UpdateChannelBroadcaster_MessageReceived;
    }

    public event EventHandler UpdateChannelChanged;

    public UpdateChannel GetUpdateChannel()
    {
        return installDataRegistries.GetUpdateChannel();
    }

    public void SetUpdateChannel(UpdateChannel updateChannel)
    {
        // A failed write leaves the beta flag and other processes as they are.
        if (!installDataRegistries.TryWriteUpdateChannel(updateChannel))
        {
            return;
        }

        tagManagerSetup.UpdateIsBetaUser(updateChannel.IsBetaChannel());
        updateChannelBroadcaster.Send(UpdateChannelChangedMessage, true);
    }

    private void UpdateChannelBroadcaster_MessageReceived(object sender, Message e)
    {
        if (e.Data == UpdateChannelChangedMessage)
        {
            // The event is raised with a null sender; other message codes are ignored.
            UpdateChannelChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
