// Stand-in for the Windows Runtime's network information (Windows.Networking.Connectivity): the operating system's
// connection profiles are not rebuilt. They are read from .NET's network interfaces: with a network up, the internet
// connection profile reaches the internet; with none, there is no profile.
using System.Net.NetworkInformation;

namespace Windows.Networking.Connectivity
{
    public delegate void NetworkStatusChangedEventHandler(object sender);

    public enum NetworkConnectivityLevel
    {
        None,
        LocalAccess,
        ConstrainedInternetAccess,
        InternetAccess,
    }

    public static class NetworkInformation
    {
        private static NetworkStatusChangedEventHandler networkStatusChanged;

        /// <summary>Raised on a system thread after a network comes or goes or an address changes.</summary>
        public static event NetworkStatusChangedEventHandler NetworkStatusChanged
        {
            add
            {
                lock (typeof(NetworkInformation))
                {
                    if (networkStatusChanged == null)
                    {
                        NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
                        NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
                    }

                    networkStatusChanged += value;
                }
            }
            remove
            {
                lock (typeof(NetworkInformation))
                {
                    networkStatusChanged -= value;
                    if (networkStatusChanged == null)
                    {
                        NetworkChange.NetworkAvailabilityChanged -= OnNetworkAvailabilityChanged;
                        NetworkChange.NetworkAddressChanged -= OnNetworkAddressChanged;
                    }
                }
            }
        }

        /// <summary>The profile of the connection to the internet, or null when the machine has no network.</summary>
        public static ConnectionProfile GetInternetConnectionProfile()
        {
            return NetworkInterface.GetIsNetworkAvailable() ? new ConnectionProfile() : null;
        }

        private static void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            networkStatusChanged?.Invoke(null);
        }

        private static void OnNetworkAddressChanged(object sender, global::System.EventArgs e)
        {
            networkStatusChanged?.Invoke(null);
        }
    }

    public sealed class ConnectionProfile
    {
        public NetworkConnectivityLevel GetNetworkConnectivityLevel()
        {
            return NetworkConnectivityLevel.InternetAccess;
        }
    }
}
