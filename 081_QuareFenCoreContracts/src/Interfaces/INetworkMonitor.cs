using System;

namespace QuareFen.Core.Contracts.Interfaces
{
    /// <summary>
    /// How far the machine's connection reaches, from none to the internet.
    /// </summary>
    public enum NetworkConnectivityLevel
    {
        None,
        LocalAccess,
        ConstrainedInternetAccess,
        InternetAccess,
    }

    /// <summary>
    /// Follows the machine's connectivity; NetworkStatusChanged is raised after each change of the system's network
    /// state.
    /// </summary>
    public interface INetworkMonitor
    {
        NetworkConnectivityLevel ConnectivityLevel { get; }

        event EventHandler<EventArgs> NetworkStatusChanged;
    }
}
