/*
 * Adds a setter to the update channel reader so a new channel can be stored.
 */
using QuareFen.Configuration.Installer;

namespace MiraLor.AutoUpdate
{
    public interface IUpdateChannelStore : IUpdateChannel
    {
        void SetUpdateChannel(UpdateChannel updateChannel);
    }
}
