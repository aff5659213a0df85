/*
 * Contract for a signed-in user's account, where each method takes the account and token strings.
 * It covers logout, password changes, exchange codes, marketing consent, profile picture, review
 * links, a JWT for an external service, token refresh and saving account metadata as string pairs.
 */
using OfficeSuite.BrivoVia.Data;
using System.Threading.Tasks;

namespace OfficeSuite.BrivoVia.Contracts
{
    public interface IProfile
    {
        Task Logout(string account, string token, System.Threading.CancellationToken ct);

        /// <summary>
        /// The passwords come before account and token here and in SetPassword. All of them are
        /// strings, so swapped arguments still compile.
        /// </summary>
        Task ChangePassword(string oldPass, string newPass, string account, string token, System.Threading.CancellationToken ct);

        Task SetPassword(string newPass, string account, string token, System.Threading.CancellationToken ct);

        Task<string> GetExchangeCode(string account, string token, string forApp, System.Threading.CancellationToken ct);

        /// <summary>
        /// This method and GetMarketingConsent take no cancellation token, unlike the other calls.
        /// </summary>
        Task UpdateMarketingConsent(bool enable, string account, string token);

        Task<string> GetMarketingConsent(string account, string token);

        Task<Profile> SaveProfilePicture(string account, string token, string base64EncodedPicture, string contentType, System.Threading.CancellationToken ct);

        Task<ReviewLinkResult> GenerateReviewLink(string account, string token, string provider, string redirectUrl, System.Threading.CancellationToken cancellationToken);

        Task<UserReviewResult> GetUserReview(string account, string token, string provider, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Generate a JWT token for use in cellogo
        /// </summary>
        Task<CelloJwtResult> GenerateCelloJwt(string account, string token, string productUserId, System.Threading.CancellationToken ct);

        /// <summary>
        /// Returns LoginData, the same type that the IAuth sign-in calls return.
        /// </summary>
        Task<LoginData> RefreshToken(string account, string token, System.Threading.CancellationToken ct);

        /// <summary>
        /// Save meta data about the account
        /// </summary>
        Task SaveMeta(string account, string token, System.Collections.Generic.Dictionary<string, string> meta, System.Threading.CancellationToken ct);
    }
}
