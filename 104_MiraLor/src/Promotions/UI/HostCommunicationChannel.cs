using System;

namespace MiraLor.Promotions.UI
{
    internal class HostCommunicationChannel
    {
        public event EventHandler<EventArgs> CloseRequested;

        /// <summary>
        /// Only raises CloseRequested, and does nothing when no handler is attached.
        /// </summary>
        public void Close()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }
    }
}
