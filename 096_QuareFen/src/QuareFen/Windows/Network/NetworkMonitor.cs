/*
 * Tracks the current internet connectivity level in a property that is refreshed and announced on
 * each system network status change. The constructor reads the level before subscribing to the
 * static Windows event, and Dispose unsubscribes; until Dispose runs, the static event holds a
 * reference to the monitor.
 */
using global::Windows.Networking.Connectivity;
using QuareFen.Core.Contracts.Interfaces;
using NetworkConnectivityLevel = QuareFen.Core.Contracts.Interfaces.NetworkConnectivityLevel;

namespace QuareFen.Windows.Network;

public sealed class NetworkMonitor : INetworkMonitor, IDisposable
{
    public NetworkMonitor()
    {
        this.ConnectivityLevel = GetConnectivityLevel();
        NetworkInformation.NetworkStatusChanged += this.OnNetworkStatusChanged;
    }

    public NetworkConnectivityLevel ConnectivityLevel { get; private set; }

    public event EventHandler<EventArgs> NetworkStatusChanged;

    public void Dispose()
    {
        NetworkInformation.NetworkStatusChanged -= this.OnNetworkStatusChanged;
    }

    /// <summary>
    /// The property is updated before subscribers are notified, so handlers that read
    /// ConnectivityLevel see the new value.
    /// </summary>
    private void OnNetworkStatusChanged(object sender)
    {
        this.ConnectivityLevel = GetConnectivityLevel();
        this.NetworkStatusChanged?.Invoke(this, EventArgs.Empty);
    }

    private static NetworkConnectivityLevel GetConnectivityLevel()
    {
        var network = NetworkInformation.GetInternetConnectionProfile();
        if (network == null)
        {
            // No internet connection profile means no usable connection, reported as None.
            return NetworkConnectivityLevel.None;
        }

        // Each Windows level maps to the app enum member of the same name, and any other value
        // falls back to None.
        return network.GetNetworkConnectivityLevel() switch
        {
            global::Windows.Networking.Connectivity.NetworkConnectivityLevel.None =>
                NetworkConnectivityLevel.None,
            global::Windows.Networking.Connectivity.NetworkConnectivityLevel.LocalAccess =>
                NetworkConnectivityLevel.LocalAccess,
            global::Windows.Networking.Connectivity.NetworkConnectivityLevel.ConstrainedInternetAccess =>
                NetworkConnectivityLevel.ConstrainedInternetAccess,
            global::Windows.Networking.Connectivity.NetworkConnectivityLevel.InternetAccess =>
                NetworkConnectivityLevel.InternetAccess,
            _ => NetworkConnectivityLevel.None,
        };
    }
}
