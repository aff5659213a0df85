/*
 * Reads and writes the update channel in install data and keeps other processes informed. A
 * successful write updates the tag manager's beta flag, then sends a message through the
 * cross-process broadcaster. When that message arrives, whether sent from this instance or
 * another, UpdateChannelChanged is raised. The handler is attached in the constructor, so events
 * flow for the lifetime of the broadcaster subscription.
 */
using QuareFen.Configuration.Installer;
using QuareFen.Windows.Threading;
using MiraLor.TagManager.Providers;

namespace MiraLor.AutoUpdate;

public class UpdateChannelStore : IUpdateChannelStore, IUpdateChannel
{
    public event EventHandler? UpdateChannelChanged;

    private readonly ICrossProcessDataBroadcaster updateChannelBroadcaster;
    private readonly IInstallDataRegistries installDataRegistries;
    private readonly ITagManagerSetup tagManagerSetup;

    public UpdateChannelStore(ICrossProcessDataBroadcaster updateChannelBroadcaster, IInstallDataRegistries installDataRegistries, ITagManagerSetup tagManagerSetup)
    {
        // Only the broadcaster is null-checked, because the constructor subscribes to it right
        // away.
        this.updateChannelBroadcaster = updateChannelBroadcaster ?? throw new ArgumentNullException(nameof(updateChannelBroadcaster));
        this.installDataRegistries = installDataRegistries;
        this.tagManagerSetup = tagManagerSetup;

        updateChannelBroadcaster.MessageReceived += UpdateChannelBroadcaster_MessageReceived;
    }

    public UpdateChannel GetUpdateChannel()
    {
        return installDataRegistries.GetUpdateChannel();
    }

    public void SetUpdateChannel(UpdateChannel updateChannel)
    {
        // If the write fails, the tag manager is not touched and no message is sent, so listeners
        // never hear of a change that wasn't stored.
        if (!installDataRegistries.TryWriteUpdateChannel(updateChannel))
        {
            return;
        }

        tagManagerSetup.UpdateIsBetaUser(updateChannel.IsBetaChannel());

        // The message is sent even when it matches the last one sent, so repeated channel changes
        // still notify listeners.
        updateChannelBroadcaster.Send((long)3, sendOutgoingEvenWhenUnchanged: true);
    }

    private void UpdateChannelBroadcaster_MessageReceived(object? sender, QuareFen.Windows.Threading.Message e)
    {
        // The handler checks for the same value that SetUpdateChannel sends, and ignores any other
        // message on the broadcaster. The event carries no sender and no data, so handlers must
        // call GetUpdateChannel to read the new value.
        if (e.Data == 3)
        {
            UpdateChannelChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
