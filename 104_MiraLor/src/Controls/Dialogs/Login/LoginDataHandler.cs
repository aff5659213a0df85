/*
 * Runs the account-side work after a sign-in. It first optionally links a subscription, then
 * associates a locally stored activation key with the account, then fetches extended features and
 * channel products and passes them to the service's login handling. The two linking steps log and
 * swallow their exceptions, so a login still proceeds when they fail. The feature and product
 * requests are not guarded, so their failures reach the caller. HandleAsync gathers both linking
 * results through its callbacks, while the Handle overloads forward the caller's own callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.Login.SubscriptionLinker;
using MiraLor.BrivoVia.Features;
using MiraLor.Utils;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.SavePayment;
using OfficeSuite.BrivoVia.Extensions;

namespace MiraLor.Controls.Dialogs.Login
{
    public class LoginDataHandler : ILoginDataHandler
    {
        private readonly ISubscriptionLinker subscriptionLinker;
        private readonly IBrivoViaService brivoViaService;
        private readonly QuarefenRegistries registries;
        /// <summary>
        /// Captured once at construction, so later changes to the source's feature list are not
        /// seen by this handler.
        /// </summary>
        private readonly IEnumerable<string> productFeatures;
        private readonly ILogger logger;

        public LoginDataHandler(ISubscriptionLinker subscriptionLinker, IBrivoViaService brivoViaService, IProductRelevantFeatures productFeatures, ILogger logger)
        {
            this.subscriptionLinker = subscriptionLinker;
            this.brivoViaService = brivoViaService;
            registries = new QuarefenRegistries();
            this.productFeatures = productFeatures.Features;
            this.logger = logger;
        }

        /// <summary>
        /// This overload always reports the login as not single sign-on.
        /// </summary>
        public async Task<ExtendedFeaturesResult> Handle(LoginData loginData, LoginKind loginType, CancellationToken cancellationToken, Action<SavePaymentResult> postSubscriptionLinkAction, Action<CreateSubscriptionWithKeyResult> postKeyLinkAction, string clickedBy)
        {
            return await HandleCore(loginData, loginType, false, cancellationToken, postSubscriptionLinkAction, postKeyLinkAction, clickedBy);
        }

        public async Task<ExtendedFeaturesResult> Handle(LoginData loginData, LoginKind loginType, bool isSingleSign, CancellationToken cancellationToken, Action<SavePaymentResult> postSubscriptionLinkAction, Action<CreateSubscriptionWithKeyResult> postKeyLinkAction, string clickedBy)
        {
            return await HandleCore(loginData, loginType, isSingleSign, cancellationToken, postSubscriptionLinkAction, postKeyLinkAction, clickedBy);
        }

        /// <summary>
        /// The lambdas write into these locals. HandleCore is awaited before the result is built,
        /// so each value is set, or stays null when its step is skipped or throws.
        /// </summary>
        public async Task<LoginHandlingResult> HandleAsync(SignInAttempt signInAttempt, CancellationToken cancellationToken)
        {
            SavePaymentResult subscriptionLink = null;
            CreateSubscriptionWithKeyResult keyActivation = null;
            var features = await HandleCore(signInAttempt.LoginData, signInAttempt.LoginKind, signInAttempt.IsSingleSign, cancellationToken,
                result => subscriptionLink = result, result => keyActivation = result, signInAttempt.ClickedBy);
            return new LoginHandlingResult(subscriptionLink, keyActivation, features);
        }

        private async Task<ExtendedFeaturesResult> HandleCore(LoginData loginData, LoginKind loginType, bool isSingleSign, CancellationToken cancellationToken, Action<SavePaymentResult> postSubscriptionLinkAction, Action<CreateSubscriptionWithKeyResult> postKeyLinkAction, string clickedBy)
        {
            SavePaymentResult subscriptionLinkResult = null;

            // When ShouldLink is false, the result stays null and postSubscriptionLinkAction is
            // not invoked.
            if (subscriptionLinker.ShouldLink())
            {
                // The callback runs inside the try, so an exception it throws is logged and
                // swallowed like a failed link.
                try
                {
                    subscriptionLinkResult = await subscriptionLinker.Link(loginData.AccountId, loginData.Token, clickedBy);
                    postSubscriptionLinkAction?.Invoke(subscriptionLinkResult);
                }
                catch (Exception exception)
                {
                    logger.LogError("Subscription failed!", exception);
                }
            }

            CreateSubscriptionWithKeyResult subscriptionLinkByKeyResult = null;

            // Whether a key exists decides both the association request and the key list sent with
            // the features request.
            bool hasKeyPref = registries.TryGetActivationKey(out string existingActivationKey);

            if (hasKeyPref)
            {
                try
                {
                    // Except drops both named features and also removes duplicates; for example
                    // ["A","OSP-W-PDF-CONVERT","A"] becomes ["A"].
                    var requestFeatures = productFeatures
                        .Except(new []{ "OSP-W-PDF-CONVERT", "OSP-W-PDF-EXTRA-CONVERT" }).ToArray();

                    var requestData = new SubscriptionWithKeyRequest()
                    {
                        SubscriptionKey = existingActivationKey,
                        Features = requestFeatures
                    };

                    subscriptionLinkByKeyResult = await brivoViaService.Api.CreateSubscriptionWithKeyRequest(loginData.AccountId, loginData.Token, requestData, cancellationToken);
                    postKeyLinkAction?.Invoke(subscriptionLinkByKeyResult);
                }
                catch (Exception exception)
                {
                    logger.LogError($"Activation key association failed with exception: {exception}");
                }
            }

            // Without a key, an empty array is sent rather than null.
            string[] activationKeys = hasKeyPref ? new[] { existingActivationKey } : new string[0];

            var extendedFeaturesResult = await brivoViaService.Api.GetExtendedFeatures(loginData.AccountId,
                loginData.Token,
                productFeatures,
                activationKeys,
                cancellationToken);

            // Neither this call nor the features call is in a try, so a failure here skips
            // HandleLoginData and propagates.
            var channelProducts = await brivoViaService.Api.GetChannelProducts(loginData.AccountId, loginData.Token, cancellationToken);

            // Only an exact "ok" status counts, so a skipped or failed link (null result) gives
            // false.
            var isSubscriptionSucceeded = subscriptionLinkResult?.Status == "ok";
            var isMergeOccurred = subscriptionLinkByKeyResult.IsAccountsMerged();
            // First-login features are fetched when either the subscription link or the key
            // association merged accounts.
            var shouldFirstLoginFeaturesBeFetched = isSubscriptionSucceeded || isMergeOccurred;

            await brivoViaService.HandleLoginData(loginData, extendedFeaturesResult, loginType, isSingleSign, shouldFirstLoginFeaturesBeFetched, channelProducts);

            // This is the same result object that was passed to HandleLoginData.
            return extendedFeaturesResult;
        }
    }
}
