using System;

namespace MiraLor.UserProductResearchService
{
    /// <summary>
    /// The gate call comes before login; later checks use IsEligibleForUserResearch.
    /// </summary>
    public interface IUserResearchService
    {
        /// <summary>
        /// Raised on the UI thread after the service mutates its invite state.
        /// </summary>
        event EventHandler Changed;

        /// <summary>
        /// Mandatory pre-login gate. Returns true only if the user should be invited to the research.
        /// Subsequent re-evaluations after login must
        /// route through <see cref="IsEligibleForUserResearch"/>.
        /// </summary>
        bool ShouldDoUserResearch();

        /// <summary>
        /// Re-entrant eligibility check for non-gate call sites.
        /// </summary>
        bool IsEligibleForUserResearch();

        /// <summary>
        /// Survey URL of the invite.
        /// </summary>
        string InviteUrl { get; }

        /// <summary>
        /// Call when the user actions the invite (opens the URL).
        /// </summary>
        void AcceptInvite();

        /// <summary>
        /// Call when the user declines the invite.
        /// </summary>
        void OnInviteDeclined();

        /// <summary>
        /// Call when the invite is closed without being declined.
        /// </summary>
        void OnInviteClosed();
    }
}
