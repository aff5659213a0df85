/*
 * Extends the update channel contract with a setter for the channel value.
 */
namespace MiraLor.AutoUpdate
{
    public interface IUpdateChannelStore : IUpdateChannel
    {
        void SetUpdateChannel(QuareFen.Configuration.Installer.UpdateChannel updateChannel);
    }
}
