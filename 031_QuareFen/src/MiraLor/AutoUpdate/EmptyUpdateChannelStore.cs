using QuareFen.Configuration.Installer;
using System;

namespace MiraLor.AutoUpdate
{
    /// <summary>
    /// The event accessors discard subscribers, so the channel never changes and always reads as
    /// Release.
    /// </summary>
    public class EmptyUpdateChannelStore : IUpdateChannelStore, IUpdateChannel
    {
        public event EventHandler UpdateChannelChanged { add { } remove { } }

        public void SetUpdateChannel(UpdateChannel updateChannel)
        {
            // This does nothing, since channels are only supported when installing via Web.
        }

        public UpdateChannel GetUpdateChannel()
        {
            return UpdateChannel.Release;
        }
    }
}
