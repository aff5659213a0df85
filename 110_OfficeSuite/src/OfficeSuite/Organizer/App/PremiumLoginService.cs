/*
 * Signs a user in to a premium account through the BrivoVia service, gathers the account's
 * features, trial state and channel products, hands them to the shared BrivoVia instance, then
 * persists the account id and token in a single-sign store. The login result supplies the account
 * id and token every later call needs, so login must succeed first; its failure, or that of the
 * feature or product calls, propagates to the caller. Only the trial check is allowed to fail.
 * ClearLoginData empties the same store.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using MiraLor.BrivoVia;
using MiraLor.BrivoVia.Features;
using MiraLor.SingleSign;

namespace OfficeSuite.Organizer.App
{
    internal class PremiumLoginService : IPremiumLoginService
    {
        private readonly IBrivoVia brivoVia;
        private readonly IProductFeatures productFeatures;
        private readonly ILogger logger;
        private readonly IInAppProvider inAppProvider;

        private const LoginKind LoginType = LoginKind.Premium;

        private readonly Func<ISingleSignStore> singleSignStoreFactory;

        public PremiumLoginService(IBrivoVia brivoVia, IProductFeatures productFeatures, ILogger logger, QuareFen.Core.Contracts.Interfaces.ILogger logger2, IInAppProvider inAppProvider)
        {
            this.brivoVia = brivoVia;
            this.productFeatures = productFeatures;
            this.logger = logger;
            this.inAppProvider = inAppProvider;

            // The second logger is used only by the stores; a new store is created for each save
            // or clear and disposed right after.
            singleSignStoreFactory = () => new SingleSignStore(logger2);
        }

        public async Task Login(string email, string password, CancellationToken cancellationToken)
        {
            logger.Log(LogType.Info, $"Logging in premium account {email}");

            var loginData = await brivoVia.Login(email, password, cancellationToken);
                
            logger.Log(LogType.Info, $"Successfully logged in premium account account {email}");

            // No in-app feature names are sent, so the request carries only the product's own
            // features.
            var inAppFeatures = new string[0];
            logger.Log(LogType.Info, "Getting extended premium account features");
            var features = await brivoVia.GetExtendedFeatures(loginData.AccountId, loginData.Token,
                productFeatures.Features, inAppFeatures, cancellationToken);

            var licenseKey = inAppProvider.Get();

            logger.Log(LogType.Info, "Checking if premium account trial has expired");

            var isTrialConsumed = false;
            // If the trial check throws, the error is logged and login continues with the trial
            // treated as not consumed.
            try
            {
                isTrialConsumed = await brivoVia.IsTrialConsumed(
                    loginData.AccountId,
                    licenseKey,
                    loginData.Token,
                    cancellationToken);
            }
            catch (Exception x)
            {
                logger.Log("Is trial consumed failed with exception: " + x);
            }

            logger.Log(LogType.Info, "Getting premium account channel products");

            var channelProducts = await brivoVia.GetChannelProducts(loginData.AccountId, loginData.Token, cancellationToken);

            logger.Log(LogType.Info, "Setting up premium account login information");

            await MiraLor.BrivoVia.BrivoVia.Instance.HandleLoginData(loginData, features, LoginKind.Premium, false, false, isTrialConsumed, channelProducts);
            
            // Saved only after HandleLoginData completes, so an exception there leaves the store
            // unchanged.
            using (var store = singleSignStoreFactory.Invoke())
            {
                await store.Save(loginData.AccountId, loginData.Token, LoginKind.Premium);
            }
                
            logger.Log(LogType.Info, "Premium account setup finished");
        }

        public async Task ClearLoginData()
        {
            using (var store = singleSignStoreFactory.Invoke())
            {
                await store.Clear();
            }
        }
    }
}
