namespace Synchronizer.Common.EventArguments
{
    using System;

    /// <inheritdoc />
    /// <summary>
    /// Event arguments for IProvider.ConnectedChanged event.
    /// </summary>
    public class ConnectedChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Raised when the provider's connection state flips.
        /// </summary>
        public ConnectedChangedEventArgs(bool isConnected)
        {
            this.IsConnected = isConnected;
        }

        /// <summary>
        /// Gets a value indicating whether the provider is connected.
        /// </summary>
        public bool IsConnected { get; }
    }
}
