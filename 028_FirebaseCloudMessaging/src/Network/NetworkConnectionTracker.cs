using System;
using System.Net.NetworkInformation;
using Firebase.Cloud.Messaging.Base;
using Firebase.Cloud.Messaging.EventArguments;

namespace Firebase.Cloud.Messaging.Network
{
    /// <summary>
    /// Whether the machine has a network, and the news when that changes, delivered in the client's
    /// sequence.
    /// </summary>
    public class NetworkConnectionTracker : IDisposable
    {
        private readonly SequencedTaskRunner taskRunner;

        public NetworkConnectionTracker(SequencedTaskRunner taskRunner)
        {
            this.taskRunner = taskRunner;
            NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
        }

        public event EventHandler<NetworkChangedEventArgs> NetworkChanged;

        public bool IsAvailable => NetworkInterface.GetIsNetworkAvailable();

        public void Dispose()
        {
            NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
        }

        private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            taskRunner.Post(() => NetworkChanged?.Invoke(this, new NetworkChangedEventArgs(e.IsAvailable)));
        }
    }
}
