/*
 * Signs a premium account in through a chain of awaited API calls. The first is Login, then
 * extended features for the product's feature set, then channel products. Every later call uses
 * the account id and token from the first. The combined results go to HandleLoginData, and the id
 * and token are saved to the single-sign store. Failures are logged rather than thrown.
 * ClearLoginData empties the store through a fresh store instance.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.BrivoVia;
using MiraLor.BrivoVia.Features;
using MiraLor.SingleSign;
using OfficeSuite.Framework;
using OfficeSuite.BrivoVia.Data;

namespace OfficeSuite.Organizer.App;

internal class PremiumLoginService : IPremiumLoginService
{
    private readonly IBrivoViaService brivoVia;
    private readonly IProductRelevantFeatures productFeatures;
    private readonly ILogger logger;

    /// <summary>
    /// The same login kind tags both the HandleLoginData call and the single-sign entry, so the two
    /// stay consistent.
    /// </summary>
    private const LoginKind LoginType = LoginKind.QuareFenPremium;

    private readonly Func<ISingleSignStore> singleSignStoreFactory;

    public PremiumLoginService(IBrivoViaService brivoVia, 
                               IProductRelevantFeatures productFeatures, 
                               ILogger logger,
                               Func<ISingleSignStore> singleSignStoreFactory)
    {
        this.brivoVia = brivoVia;
        this.productFeatures = productFeatures;
        this.logger = logger;
        this.singleSignStoreFactory = singleSignStoreFactory;
    }

    public async Task Login(string email, string password, CancellationToken cancellationToken)
    {
        // Any exception, including cancellation through the token, is logged and swallowed, so
        // Login completes normally and its caller cannot tell success from failure.
        try
        {
            logger.LogInfo($"Logging in premium account {email}");

            var loginData = await brivoVia.Api.Login(email, password, cancellationToken);

            logger.LogInfo($"Successfully logged in premium account account {email}");

            // An empty name list is passed to the extended features request.
            var names = Array.Empty<string>();
            logger.LogInfo("Getting extended premium account features");
            ExtendedFeaturesResult extendedFeaturesResult = await brivoVia.Api.GetExtendedFeatures(
                loginData.AccountId,
                loginData.Token,
                productFeatures.Features,
                names,
                cancellationToken);

            logger.LogInfo("Checking if premium account trial has expired");

            logger.LogInfo("Getting premium account channel products");
            var channelProductActivations = await brivoVia.Api.GetChannelProducts(loginData.AccountId, loginData.Token, cancellationToken);

            logger.LogInfo("Setting up premium account login information");
            await brivoVia.HandleLoginData(loginData, extendedFeaturesResult, LoginType, false, false, channelProductActivations);

            // A failed store save happens after HandleLoginData has run. It is only a warning and
            // does not undo the login or skip the final log line.
            try
            {
                singleSignStoreFactory().Save(loginData.AccountId, loginData.Token, LoginType);
            }
            catch (Exception e)
            {
                logger.LogWarn($"Single sign failed: {e}");
            }

            logger.LogInfo("Premium account setup finished");
        }
        catch (Exception e)
        {
            logger.LogError(e);
        }
    }

    public void ClearLoginData()
    {
        // Unlike Login, this has no catch, so a store failure reaches the caller.
        singleSignStoreFactory().Clear();
    }
}
