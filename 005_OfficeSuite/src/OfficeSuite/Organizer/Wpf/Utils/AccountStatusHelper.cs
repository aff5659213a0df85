using System;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Wpf.Utils
{
    /// <summary>
    /// The two status lines that an account's pages show (the account details and the account info): when the
    /// account last synchronised and how it is connected.
    /// </summary>
    public class AccountStatusHelper
    {
        /// <summary>
        /// Empty while the account has never synchronised.
        /// </summary>
        public string CalculateStatus(DateTime? lastSyncDateUtc)
        {
            if (lastSyncDateUtc is not DateTime utc || utc == DateTime.MinValue)
                return string.Empty;

            return string.Format(OfficeStrings.OSM_Status_LastSyncTime, utc.ToLocalTime().ToShortTimeString());
        }

        public string CalculateStatusState(NetworkStatus networkStatus, bool isOnline)
        {
            if (!isOnline)
                return OfficeStrings.OSM_ConnectionStatusOffline;

            switch (networkStatus)
            {
                case NetworkStatus.Connecting:
                    return OfficeStrings.OSM_ConnectionStatusConnecting;
                case NetworkStatus.Disconnected:
                case NetworkStatus.HostUnreachable:
                case NetworkStatus.NotConnected:
                case NetworkStatus.Offline:
                    return OfficeStrings.OSM_Status_Offline;
                default:
                    return OfficeStrings.OSM_Status_Idle;
            }
        }
    }
}
