using Windows.Networking.Connectivity;

namespace MiraLor.Utils.Connectivity
{
    /// <summary>
    /// The state of the internet connection, read from the system's internet connection profile.
    /// </summary>
    public static class ConnectivityHelper
    {
        /// <summary>
        /// Connected: a profile with any access; limited: local or constrained access only; metered: the profile
        /// gives no cost here, so it is never reported as metered.
        /// </summary>
        public static void GetConnectionState(out bool isConnected, out bool isMetered, out bool isLimited)
        {
            var level = NetworkInformation.GetInternetConnectionProfile()?.GetNetworkConnectivityLevel() ?? NetworkConnectivityLevel.None;
            isConnected = level != NetworkConnectivityLevel.None;
            isLimited = level == NetworkConnectivityLevel.LocalAccess || level == NetworkConnectivityLevel.ConstrainedInternetAccess;
            isMetered = false;
        }
    }
}
