using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.InAppPurchase;
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.Data.Extensions;
using MiraLor.AppMode;
using MiraLor.Controls.Dialogs.TransitionArguments;
using MiraLor.Help;
using MiraLor.BrivoVia.Features;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Exceptions;
using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;

namespace MiraLor.Controls.Dialogs.GoPremium.ActivateWithKey
{
    /// <summary>
    /// Activates premium features from a purchase key, for a signed-in user or anonymously, and
    /// maps server error codes to user-facing messages.
    /// </summary>
    public class KeyActivator : IKeyActivator
    {
        private readonly IBrivoViaService brivoVia;
        private readonly IGA4Analytics ga4Analytics;
        private readonly IProductRelevantFeatures productFeatures;
        private readonly IApplicationMode applicationMode;
        private readonly QuareFen.Core.Contracts.Interfaces.ILogger logger;
        private readonly HelpCenter helpCenter;
        private readonly MiraLor.AppMode.Purchases.IPurchaseVerifier purchaseVerifier;

        public KeyActivator(IBrivoViaService brivoVia,
                            MiraLor.AppMode.Purchases.IPurchaseVerifier purchaseVerifier,
                            IGA4Analytics ga4Analytics,
                            IProductRelevantFeatures productFeatures,
                            IApplicationMode applicationMode,
                            HelpCenter helpCenter,
                            QuareFen.Core.Contracts.Interfaces.ILogger logger)
        {
            this.brivoVia = brivoVia;
            this.ga4Analytics = ga4Analytics;
            this.productFeatures = productFeatures;
            this.applicationMode = applicationMode;
            this.logger = logger;
            this.helpCenter = helpCenter;
            this.purchaseVerifier = purchaseVerifier;
        }

        /// <summary>
        /// Covers the whole activation, including the follow-up feature and product calls, not just
        /// the first request.
        /// </summary>
        private static readonly TimeSpan ActivationTimeout = TimeSpan.FromSeconds(60);

        public async Task<ActivationResult> ActivateWithKeyAsync(string activationKey, string triggeredBy, CancellationToken cancellationToken = default)
        {
            // Starts empty rather than null so the fail event in the finally block gets a reason;
            // only the generic exception path leaves it unset.
            string? failureReason = string.Empty;
            // Disposed when the method returns, so the fallback lookup for TelreZo restrictions
            // must finish before then.
            using var timeoutCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            timeoutCts.CancelAfter(ActivationTimeout);
            try
            {
                var cancellationToken = timeoutCts.Token;
                CreateSubscriptionWithKeyResult createSubscriptionWithKeyResult;
                ExtendedFeaturesResult extendedFeaturesResult;

                // The two PDF convert features are never sent with the key request, but the later
                // feature lookups still ask for the full list.
                var features = productFeatures.Features.Except(new[]
                {
                    "OSP-W-PDF-CONVERT",
                    "OSP-W-PDF-EXTRA-CONVERT",
                }).ToArray();

                var user = brivoVia.User;
                if (user.IsLogged)
                {
                    var subscriptionWithKeyRequest = new SubscriptionWithKeyRequest
                    {
                        SubscriptionKey = activationKey,
                        Features = features,
                    };
                    createSubscriptionWithKeyResult = await brivoVia.Api.CreateSubscriptionWithKeyRequest(user.Account, user.Token, subscriptionWithKeyRequest, cancellationToken);

                    // Runs only after the key request succeeds; a server error there skips the
                    // lookup and falls into the catch blocks.
                    extendedFeaturesResult = await brivoVia.Api.GetExtendedFeatures(user.Account, user.Token, productFeatures.Features, new[] { activationKey }, cancellationToken);
                    var channelProduct = await brivoVia.Api.GetChannelProducts(user.Account, user.Token, cancellationToken);
                    // Applies the purchase data before the success is tracked, so premium mode
                    // reflects the key when the finally block checks it.
                    await brivoVia.HandlePurchaseData(extendedFeaturesResult, channelProduct);
                }
                else
                {
                    var subscriptionWithKeyRequest = new SubscriptionWithKeyRequest
                    {
                        SubscriptionKey = activationKey,
                        Features = features,
                    };
                    createSubscriptionWithKeyResult = await brivoVia.Api.CreateSubscriptionWithKeyRequest(subscriptionWithKeyRequest, cancellationToken);
                    // save subscription key to be used when user logs in or the account is created
                    var quarefenRegistries = new QuarefenRegistries();
                    // Stored only when signed out, after the server accepted the key, so a
                    // rejected key is never written.
                    quarefenRegistries.WriteActivationKey(activationKey);

                    extendedFeaturesResult = await brivoVia.Api.GetExtendedFeatures(productFeatures.Features, new[] { activationKey }, cancellationToken);
                    var channelProduct = await brivoVia.Api.GetChannelProducts(cancellationToken);
                    await brivoVia.HandlePurchaseData(extendedFeaturesResult, channelProduct);
                }


                ga4Analytics.TrackActivateWithKeySuccess(triggeredBy);

                // Pricing plan title comes from the key request; storage size and features come
                // from the feature lookup.
                return ActivationResult.Success(new AssociationWithKeyArguments(createSubscriptionWithKeyResult.PricingPlanTitle, extendedFeaturesResult.UserFeatures.StorageSize, extendedFeaturesResult.UserFeatures.Features));
            }
            catch (ServerCodeErrorException ex)
            {
                failureReason = ex.Code.ToString();
                Log.WriteError("KeyActivator", ex.ToString());
                // Each branch returns the server code text as the failure reason used by
                // analytics.
                switch (ex.Code)
                {
                    case ApiErrorCode.FeatureNotFound:
                        return ActivationResult.Failure(SharedStrings.SubscriptionKeyNotFoundError, failureReason);
                    case ApiErrorCode.SubscriptionKeyUsedByDiffAccount:
                        var accountName = ex.Payload?.ConsumedBy;

                        // Without a consuming account name the message falls back to the
                        // different-device text.
                        if (!string.IsNullOrWhiteSpace(accountName))
                        {
                            return ActivationResult.Failure(string.Format(SharedStrings.SubKeyUsedByDiffAccountError, accountName), failureReason);
                        }

                        return ActivationResult.Failure(SharedStrings.SubKeyUsedByDiffDeviceError, failureReason);
                    case ApiErrorCode.TelreZoRestrictions:
                        // This code can also mean a key for an earlier one-off edition, which gets
                        // a second look before failing.
                        return await HandleNoMatchingFeaturesAsync(activationKey, ex, timeoutCts.Token);
                    default:
                        return ActivationResult.Failure(SharedStrings.SubscriptionWithKeyError, failureReason);
                }
            }
            catch (OperationCanceledException ex)
            {
                // Also reached if the 60 second timeout fires during any awaited call, including
                // the follow-up lookups.
                failureReason = "timeout";
                Log.WriteError("KeyActivator", $"Activation timed out after {ActivationTimeout.TotalSeconds}s: {ex}");
                return ActivationResult.Failure(SharedStrings.NoConnectionError, failureReason);
            }
            catch (Exception ex)
            {
                Log.WriteError("KeyActivator", ex.ToString());
                return ActivationResult.Failure(SharedStrings.SubscriptionWithKeyError, null);
            }
            finally
            {
                // Reports a failure whenever the app is still not premium afterwards, even after a
                // success result.
                if (!applicationMode.IsPremium)
                {
                    ga4Analytics.TrackActivateWithKeyFail(triggeredBy, failureReason);
                }
            }

        }

        /// <summary>
        /// Resolves a TelreZo restriction error: redirects for a previous one-off key, reports an
        /// already consumed key, otherwise "not found". Any error here is swallowed and logged as
        /// the original exception.
        /// </summary>
        private async Task<ActivationResult> HandleNoMatchingFeaturesAsync(
            string key,
            ServerCodeErrorException originalEx,
            CancellationToken cancellationToken)
        {
            try
            {
                var info = await brivoVia.Api.GetExtendedFeatures(productFeatures.Features, new[] { key }, cancellationToken);
                if (info.Keys.TryGetValue(key, out var purchaseInfo) &&
                    purchaseVerifier.IsPreviousOneOff(purchaseInfo.ToPurchaseInfo().ToPurchaseInfoModel(), out var previousOneOffEdition))
                {
                    var validation = await brivoVia.Api.ValidateKey(key, cancellationToken);
                    // Statuses other than one-off or consumed fall through to the "not found"
                    // message.
                    if (validation.Status == KeyStatus.OneOff)
                    {
                        return ActivationResult.OneOffRedirect(previousOneOffEdition);
                    }
                    if (validation.Status == KeyStatus.Consumed)
                    {
                        return ActivationResult.Failure(SharedStrings.SubscriptionKeyAlreadyConsumed, originalEx.Code.ToString());
                    }
                }

                return ActivationResult.Failure(SharedStrings.SubscriptionKeyNotFoundError, originalEx.Code.ToString());
            }
            catch
            {
                Log.WriteError("KeyActivator", originalEx.ToString());
                return ActivationResult.Failure(SharedStrings.SubscriptionKeyNotFoundError, originalEx.Code.ToString());
            }
        }
    }
}
