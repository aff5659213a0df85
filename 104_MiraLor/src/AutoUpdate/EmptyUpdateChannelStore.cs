/*
 * Implements the update-channel store as a no-op that discards every channel it is given and
 * always reports Stable.
 */
using System;
using QuareFen.Configuration.Installer;

namespace MiraLor.AutoUpdate
{
	public class EmptyUpdateChannelStore : IUpdateChannelStore
	{
		public event EventHandler UpdateChannelChanged;

		public void SetUpdateChannel(UpdateChannel updateChannel)
		{
			// this method intentionally left empty
		}

		public UpdateChannel GetUpdateChannel()
		{
			return UpdateChannel.Stable;
		}
	}
}
