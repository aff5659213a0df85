/*
 * Review-site rating support for the WPF rate-us dialog. ReviewRateUsDialogViewModel takes its
 * URLs from the rate-us configuration and asks ReviewLinkResolver for a per-account positive link.
 * ReviewStatusService asks the BrivoVia profile API whether the signed-in account has already
 * reviewed on G2 or Trustpilot, and backs off after a failed check. It also keeps completed
 * account/provider pairs as SHA-256-hashed keys in a JSON set in shared settings.
 * TrustpilotReviewInvitationLinkProvider asks the same API for a Trustpilot invitation link.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using MiraLor.DialogServices;
using MiraLor.Feedback;
using MiraLor.Settings;
using MiraLor.TagManager.Providers.RateUs;
using MiraLor.Utils.Analytics;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Exceptions;
using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.RateUs;

namespace MiraLor.Controls.Dialogs.RateUs
{
    public class ReviewRateUsDialogViewModel : RateUsDialogViewModel
    {
        private readonly ReviewLinkResolver reviewLinkResolver;
        private readonly RateUsConfiguration rateUsConfig;

        public ReviewRateUsDialogViewModel(
            IRateUsConfigurationProvider rateUsConfigProvider,
            ReviewLinkResolver reviewLinkResolver,
            IGA4Analytics ga4Analytics,
            ISharedSettingsRepository sharedSettingsRepository,
            IEngagementDialogsSessionState engagementDialogsSessionState,
            IRecordFeedbackDialogService recordFeedbackDialogService,
            IRecordFeedbackSession recordFeedbackSession)
            : base(ga4Analytics,
                  sharedSettingsRepository,
                  engagementDialogsSessionState,
                  recordFeedbackDialogService,
                  recordFeedbackSession)
        {
            this.reviewLinkResolver = reviewLinkResolver;
            rateUsConfig = rateUsConfigProvider.GetRateUsConfig();
        }

        /// <summary>
        /// The anonymous positive URL is also handed to ReviewLinkResolver by
        /// ResolvePositiveRateApplicationUrlAsync.
        /// </summary>
        protected override string PositiveRateApplicationUrl =>
            rateUsConfig.RateUsPositiveAnonymousUrlWpf;

        /// <summary>
        /// A null or empty WPF-specific negative URL falls back to the generic RateUsNegativeUrl.
        /// </summary>
        protected override string NegativeRateApplicationUrl =>
            string.IsNullOrEmpty(rateUsConfig.RateUsNegativeUrlWpf)
                ? rateUsConfig.RateUsNegativeUrl
                : rateUsConfig.RateUsNegativeUrlWpf;

        /// <summary>
        /// Passes the configured review provider, the anonymous positive URL and the caller's
        /// cancellation token to ReviewLinkResolver.
        /// </summary>
        protected override Task<string> ResolvePositiveRateApplicationUrlAsync(
            System.Threading.CancellationToken cancellationToken)
        {
            return reviewLinkResolver.ResolveForCurrentAccountAsync(
                rateUsConfig.ReviewProvider,
                PositiveRateApplicationUrl,
                cancellationToken);
        }

        /// <summary>
        /// Stamps the display time in IRateUsSettings, a separate settings group from the
        /// IRateProductSettings used by the store dialogs.
        /// </summary>
        protected override void UpdateSettingsOnOpen()
        {
            sharedSettingsRepository.Write((IRateUsSettings settings) =>
            {
                settings.LastDisplay = DateTime.UtcNow;
            });
        }

        /// <summary>
        /// Stores the configured survey version as the last one rated, rather than a plain flag.
        /// </summary>
        protected override void UpdateSettingsOnRate()
        {
            sharedSettingsRepository.Write((IRateUsSettings settings) =>
            {
                settings.LastRatedSurveyVersion = rateUsConfig.SurveyVersion;
            });
        }
    }

    /// <summary>
    /// Result of one status check; AccountId is null only when no user is signed in, and then
    /// ReviewExists is false.
    /// </summary>
    public sealed record ReviewStatusSnapshot(
        string? AccountId,
        ReviewProvider Provider,
        bool ReviewExists);

    public sealed class ReviewStatusService : IReviewStatusService
    {
        /// <summary>
        /// Minimum wait after a failed check; a retry-after value from the server can lengthen it
        /// but never shorten it.
        /// </summary>
        private static readonly TimeSpan FailedCheckRetryDelay = TimeSpan.FromMinutes(1);

        private readonly IBrivoViaService brivoViaService;
        private readonly ISharedSettingsRepository settingsRepository;
        private readonly IDateTimeProvider dateTimeProvider;
        /// <summary>
        /// Guards completedAccounts and completedAccountsJson, which are always read and replaced
        /// together.
        /// </summary>
        private readonly object completedAccountsLock = new();
        /// <summary>
        /// Key of the one account/provider pair whose last check failed; only one pair is gated at
        /// a time, and any successful check clears it.
        /// </summary>
        private string? failedCheckKey;
        /// <summary>
        /// Until this time, a new check for failedCheckKey throws instead of calling the API.
        /// </summary>
        private DateTime retryAfterUtc = DateTime.MinValue;
        /// <summary>
        /// JSON text that completedAccounts was parsed from, used to notice when the stored setting
        /// has changed.
        /// </summary>
        private string? completedAccountsJson;
        private HashSet<string>? completedAccounts;

        public ReviewStatusService(
            IBrivoViaService brivoViaService,
            ISharedSettingsRepository settingsRepository,
            IDateTimeProvider dateTimeProvider)
        {
            this.brivoViaService = brivoViaService ?? throw new ArgumentNullException(nameof(brivoViaService));
            this.settingsRepository = settingsRepository ?? throw new ArgumentNullException(nameof(settingsRepository));
            this.dateTimeProvider = dateTimeProvider ?? throw new ArgumentNullException(nameof(dateTimeProvider));
        }

        /// <summary>
        /// When signed out, it returns a snapshot with a null account and false. When signed in
        /// without an account id or token, it throws. A recent failure for the same account and
        /// provider throws until retryAfterUtc. Otherwise it calls the API, checks the answer and
        /// returns it.
        /// </summary>
        public async Task<ReviewStatusSnapshot> CheckAsync(
            ReviewProvider provider,
            System.Threading.CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // The explicit cast to IUserProvider throws InvalidCastException if the service does
            // not implement it.
            var currentUser = ((IUserProvider)brivoViaService).User;
            if (!currentUser.IsLogged)
            {
                return new ReviewStatusSnapshot(null, provider, false);
            }

            var accountId = currentUser.Account;
            var token = currentUser.Token;
            if (string.IsNullOrWhiteSpace(accountId) || string.IsNullOrWhiteSpace(token))
            {
                throw new InvalidOperationException("A signed-in account is required to check review status.");
            }

            // ToWireProvider throws for any provider other than G2 and Trustpilot, before any
            // request is made and outside the try, so no retry gate is set.
            var wireProvider = ToWireProvider(provider);
            var checkKey = CompletedReviewKey(accountId, provider);
            if (failedCheckKey == checkKey && dateTimeProvider.UtcNow < retryAfterUtc)
            {
                throw new InvalidOperationException("Review status is waiting for its retry interval.");
            }

            try
            {
                var result = await ((IProfile)brivoViaService.Api)
                    .GetUserReview(accountId, token, wireProvider, cancellationToken);
                // Checked again after the await, so a cancellation during the request never
                // becomes a result.
                cancellationToken.ThrowIfCancellationRequested();
                // If the user signed out or switched accounts during the request, the answer
                // belongs to the old account and is discarded; the catch filter is then false, so
                // no retry gate is set.
                if (!IsCurrentAccount(accountId))
                {
                    throw new InvalidOperationException("The signed-in account changed while checking review status.");
                }

                if (result?.ReviewExists is not bool reviewExists
                    || !string.Equals(result.Provider, wireProvider, StringComparison.Ordinal))
                {
                    // A sparse success body or another provider's echo must be rejected,
                    // never treated as an authenticated no-review result.
                    throw new InvalidDataException("MS Connect returned an incomplete or mismatched review status.");
                }

                // Success clears the gate even when it was set for a different account or
                // provider.
                failedCheckKey = null;
                return new ReviewStatusSnapshot(accountId, provider, reviewExists);
            }
            catch (Exception ex) when (!cancellationToken.IsCancellationRequested && IsCurrentAccount(accountId))
            {
                // Failures are gated only when not cancelled and the account is unchanged. A
                // ServerCodeErrorException with RetryAfterMs waits the larger of that value and
                // one minute, so 30000 gives 60000 ms and 150000 gives 150000 ms; any other
                // exception waits one minute.
                var retryDelay = ex is ServerCodeErrorException rateLimited && rateLimited.RetryAfterMs is int retryAfterMs
                    ? TimeSpan.FromMilliseconds(Math.Max(FailedCheckRetryDelay.TotalMilliseconds, retryAfterMs))
                    : FailedCheckRetryDelay;
                failedCheckKey = checkKey;
                var now = dateTimeProvider.UtcNow;
                // Clamps to DateTime.MaxValue instead of letting the addition overflow when the
                // delay is very large.
                retryAfterUtc = retryDelay <= DateTime.MaxValue - now ? now + retryDelay : DateTime.MaxValue;
                throw;
            }
        }

        /// <summary>
        /// A null id means the caller expects no signed-in user; otherwise the user must be signed
        /// in with exactly that account, compared ordinally.
        /// </summary>
        public bool IsCurrentAccount(string? accountId)
        {
            var user = ((IUserProvider)brivoViaService).User;
            return accountId == null
                ? !user.IsLogged
                : user.IsLogged && string.Equals(user.Account, accountId, StringComparison.Ordinal);
        }

        /// <summary>
        /// Null when signed out, or when the account is null, empty or whitespace.
        /// </summary>
        public string? CurrentAccountId
        {
            get
            {
                var user = ((IUserProvider)brivoViaService).User;
                return user.IsLogged && !string.IsNullOrWhiteSpace(user.Account)
                    ? user.Account
                    : null;
            }
        }

        /// <summary>
        /// Reads the stored JSON set and looks for the hashed provider:account key; the parsed set
        /// is reused while the JSON text is unchanged.
        /// </summary>
        public bool IsReviewCompleted(string accountId, ReviewProvider provider)
        {
            // Empty strings are rejected too, still with ArgumentNullException.
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentNullException(nameof(accountId));
            }

            var settings = settingsRepository.Read<IRateUsSettings>();
            return CachedCompletedAccounts(settings.HappyFlowCompletedReviewAccountIds)
                .Contains(CompletedReviewKey(accountId, provider));
        }

        public void RecordReviewCompleted(string accountId, ReviewProvider provider)
        {
            if (string.IsNullOrEmpty(accountId))
            {
                throw new ArgumentNullException(nameof(accountId));
            }

            var key = CompletedReviewKey(accountId, provider);
            // Resolve under the repository lock so concurrent callbacks
            // cannot overwrite each other's provider/account pairs.
            settingsRepository.ReadWriteAtomic((IRateUsSettings settings) =>
            {
                // Parses the value read inside the atomic update, not an earlier snapshot, so the
                // check sees the latest stored set.
                var completed = CachedCompletedAccounts(settings.HappyFlowCompletedReviewAccountIds);
                // Recording the same pair twice leaves the setting untouched.
                if (completed.Contains(key))
                {
                    return;
                }

                // Builds a copy instead of adding to the cached set, which still matches the old
                // JSON text; the next read sees the new JSON and parses it again.
                var nextCompleted = new HashSet<string>(completed, StringComparer.Ordinal) { key };
                settings.HappyFlowCompletedReviewAccountIds =
                    QuareFen.Serialization.ObjectSerializer.SerializeToJson(
                        nextCompleted,
                        Serialization.JsonSourceGenerationContext.Default.HashSetString);
            });
        }

        /// <summary>
        /// Only G2 and Trustpilot have wire names; the same strings prefix the stored keys and must
        /// match the provider that the API echoes back.
        /// </summary>
        private static string ToWireProvider(ReviewProvider provider)
        {
            return provider switch
            {
                ReviewProvider.G2 => "g2",
                ReviewProvider.Trustpilot => "trustpilot",
                _ => throw new ArgumentOutOfRangeException(nameof(provider))
            };
        }

        /// <summary>
        /// For provider G2 and any account id the key is "g2:" followed by 64 uppercase hex digits
        /// of the SHA-256 of the id's UTF-8 bytes, 67 characters in all, so the raw id is never
        /// stored.
        /// </summary>
        private static string CompletedReviewKey(string accountId, ReviewProvider provider)
        {
            string accountIdHash;
            using (var sha256 = System.Security.Cryptography.SHA256.Create())
            {
                // BitConverter writes each byte as two hex digits joined by dashes; removing the
                // dashes turns the 32-byte hash into 64 characters.
                accountIdHash = BitConverter.ToString(sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(accountId))).Replace("-", string.Empty);
            }

            // Keys carry the provider that was actually checked.
            return $"{ToWireProvider(provider)}:{accountIdHash}";
        }

        /// <summary>
        /// The compare and the parse run under the lock so concurrent callers cannot swap the cache
        /// halfway; every caller gets the same set instance until the JSON changes.
        /// </summary>
        private HashSet<string> CachedCompletedAccounts(string json)
        {
            lock (completedAccountsLock)
            {
                if (completedAccounts is null || !StringComparer.Ordinal.Equals(completedAccountsJson, json))
                {
                    completedAccounts = DeserializeCompletedAccounts(json);
                    completedAccountsJson = json;
                }

                return completedAccounts;
            }
        }

        /// <summary>
        /// Null, empty or whitespace JSON, a null parse result and unparsable JSON all give an
        /// empty ordinal set, so bad stored data never throws here.
        /// </summary>
        private static HashSet<string> DeserializeCompletedAccounts(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return new HashSet<string>(StringComparer.Ordinal);
            }

            try
            {
                var completed = QuareFen.Serialization.ObjectSerializer.DeserializeFromJson(
                    json,
                    Serialization.JsonSourceGenerationContext.Default.HashSetString)
                    ?? new HashSet<string>(StringComparer.Ordinal);

                // Drops entries that are not in the provider:64-hex form, such as raw account ids
                // or unknown providers.
                completed.RemoveWhere(key => !IsCompletedReviewKey(key));
                return completed;
            }
            catch
            {
                return new HashSet<string>(StringComparer.Ordinal);
            }
        }

        private static bool IsCompletedReviewKey(string key)
        {
            var separator = key?.IndexOf(':') ?? -1;
            // The part after the first colon must be exactly 64 characters: for "g2:" plus 64
            // digits the separator is at 2 and the length is 67 = 2 + 65.
            if (separator < 0 || key!.Length != separator + 65)
            {
                return false;
            }

            var provider = key[..separator];
            if (provider != "g2" && provider != "trustpilot")
            {
                return false;
            }

            // Uri.IsHexDigit accepts upper and lower case, so lowercase hashes also pass.
            for (var i = separator + 1; i < key.Length; i++)
            {
                if (!Uri.IsHexDigit(key[i]))
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>
    /// Asks the BrivoVia profile API to generate a Trustpilot review invitation link for the given
    /// account and token, passing along the redirect URL.
    /// </summary>
    public sealed class TrustpilotReviewInvitationLinkProvider : IReviewInvitationLinkProvider
    {
        private readonly IBrivoViaService brivoViaService;

        public TrustpilotReviewInvitationLinkProvider(IBrivoViaService brivoViaService)
        {
            this.brivoViaService = brivoViaService ?? throw new ArgumentNullException(nameof(brivoViaService));
        }

        public ReviewProvider Provider => ReviewProvider.Trustpilot;

        public async Task<string?> GetInvitationLinkAsync(
            string account,
            string token,
            string redirectUrl,
            System.Threading.CancellationToken cancellationToken)
        {
            var response = await ((IProfile)brivoViaService.Api)
                .GenerateReviewLink(account, token, "trustpilot", redirectUrl, cancellationToken);
            // Returns null when the response is null, otherwise its Url, which may itself be null.
            return response?.Url;
        }
    }
}
