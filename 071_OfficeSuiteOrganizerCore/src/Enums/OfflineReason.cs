using System.ComponentModel;

namespace OfficeSuite.Organizer.Core.Enums
{
    /// <summary>
    /// Specifies the reason for a software to be offline.
    /// </summary>
    public enum OfflineReason
    {
        /// <summary>
        /// There is no reason.
        /// </summary>
        [Description("OSM_OfflineReason_None")]
        None,

        /// <summary>
        /// No connection attempt has been made.
        /// </summary>
        [Description("OSM_OfflineReason_NoConnectionAttempt")]
        NoConnectionAttempt,

        /// <summary>
        /// User is not premium.
        /// </summary>
        [Description("OSM_OfflineReason_NotPremiumUser")]
        NotPremiumUser,

        /// <summary>
        /// User manually went offline.
        /// </summary>
        [Description("OSM_OfflineReason_UserRequested")]
        UserRequested,

        /// <summary>
        /// The user certificate is invalid.
        /// </summary>
        [Description("OSM_OfflineReason_InvalidCertificate")]
        InvalidCertificate,

        /// <summary>
        /// Authentication of the user has failed.
        /// </summary>
        [Description("OSM_OfflineReason_AuthenticationFailed")]
        AuthenticationFailed,

        /// <summary>
        /// The given server was not found
        /// </summary>
        [Description("OSM_OfflineReason_ServerNotFound")]
        ServerNotFound,

        /// <summary>
        /// The account is shutting down.
        /// </summary>
        [Description("OSM_OfflineReason_ShutDown")]
        ShutDown
    }
}
