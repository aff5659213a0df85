/*
 * Keeps the app's signed-in user in step with a stored single sign-on record. Manage subscribes to
 * the store's Changed event and runs a first pass; each later change queues another pass through
 * the dispatcher. Each pass reads the record and then signs in by token, signs out, or does
 * nothing. A one-slot semaphore serializes passes in this process, and a named cross-process mutex
 * skips the pass when it was not newly created. Dispose unsubscribes, then releases the store and
 * the semaphore.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Controls.Dialogs.Login.Bag;
using MiraLor.SingleSign;
using QuareFen.Telemetry;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Exceptions;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;
using MiraLor.Controls.Dialogs.Login;

namespace MiraLor.SingleSign;

/// <summary>
/// This class handles the stored tokens as well as the service to Sign-in with a token.
/// </summary>
public class SingleSign : ISingleSign, IDisposable
{
    private readonly string processesGuardName;
    private readonly QuareFen.BrivoVia.IBrivoViaService brivoViaService;
    private readonly ILoginDataHandler loginDataHandler;
    private readonly ILogger logger;
    private readonly IDispatcher dispatcher;
    private readonly ITelemetry telemetry;
    private readonly ISingleSignStore singleSignStore;

    /// <summary>
    /// With MaxRequestsNumber at 1, only one pass runs at a time; later callers wait for the slot
    /// instead of being dropped.
    /// </summary>
    private SemaphoreSlim reentrancyGuard;

    private const int MaxRequestsNumber = 1;

    /// <summary>
    /// Constructs a new instance of <see cref="SingleSign">SingleSignOn</see>.
    /// </summary>
    public SingleSign(
        Func<ISingleSignStore> storageFactory,
        QuareFen.BrivoVia.IBrivoViaService brivoViaService,
        ILoginDataHandler loginDataHandler,
        IDispatcher dispatcher,
        ILogger logger,
        ITelemetry telemetry,
        string productId)
    {
        // The store is created here, so this instance owns it and disposes it in Dispose.
        singleSignStore = storageFactory();
        this.brivoViaService = brivoViaService ?? throw new ArgumentNullException(nameof(brivoViaService));
        this.loginDataHandler = loginDataHandler ?? throw new ArgumentNullException(nameof(loginDataHandler));

        this.logger = logger;
        this.dispatcher = dispatcher;
        this.telemetry = telemetry;

        if (string.IsNullOrWhiteSpace(productId))
        {
            throw new ArgumentNullException(nameof(productId));
        }

        // SingleSignOnMutexName does not include productId, so every product contends for the same
        // cross-process mutex.
        var productSyncMutexNames = new SynchronizationPrimitivesNames(productId);
        this.processesGuardName = productSyncMutexNames.SingleSignOnMutexName;

        reentrancyGuard = new SemaphoreSlim(MaxRequestsNumber);
    }

    /// <summary>
    /// Stops following the store and releases it; the store was made by this instance.
    /// </summary>
    public void Dispose()
    {
        singleSignStore.Changed -= SingleSignStoreInfoChanged;
        singleSignStore.Dispose();
        reentrancyGuard.Dispose();
    }

    public async Task Manage()
    {
        singleSignStore.Changed += SingleSignStoreInfoChanged;
        await HandleSingleSignOnInfo();
    }

    private async Task HandleSingleSignOnInfo()
    {
        // Released in the finally block, so an early return or an exception never leaves the slot
        // taken.
        await reentrancyGuard.WaitAsync();
        try
        {
            // The user state is read once at the start, and every later check and sign-out in this
            // pass uses that snapshot.
            var currentUser = brivoViaService.User;

            // The mutex is held until the end of the try block, so it covers the awaited sign-in
            // and the store update.
            using var mutex = new CrossProcessSynchronizationMutex(this.processesGuardName);
            if (!mutex.CreatedNew)
            {
                //another instance is performing single sign on or user is signing in from website
                //exit and wait another call leter on
                return;
            }

            var singleSignOnInfo = singleSignStore.Read();

            if (singleSignOnInfo is not null)
            {
                // For example, a record for account A while B is logged in gives true, and the
                // token sign-in replaces B with A. A record for the logged-in account gives false,
                // and nothing is done.
                var shouldSignOutCurrentUser = currentUser.IsLogged &&
                                               singleSignOnInfo.AccountId != currentUser.Account;

                // SignIn the user only if there isn't any user is logged or a another user.
                if (!currentUser.IsLogged || shouldSignOutCurrentUser)
                {
                    try
                    {
                        var cancellationToken = CancellationToken.None;
                        var response = await brivoViaService.Api
                            .SignInByToken(singleSignOnInfo.AccountId, singleSignOnInfo.Token, cancellationToken);

                        await loginDataHandler.Handle(response, singleSignOnInfo.LoginType, true, cancellationToken, null, null, "SingleSignOn");

                        // The response's token and account are written back, so the record follows
                        // the refreshed token for the next pass.
                        singleSignStore.UpdateToken(response.Token, response.AccountId, singleSignOnInfo.LoginType);
                    }
                    catch (ServerUnavailableException ex)
                    {
                        // When the server is unreachable, the record is kept so a later pass can
                        // retry, and only a logged-in user is signed out.
                        logger.LogWarn($"SingleSignOn by token failed with web exception: {ex}");

                        await TrySingleSignOut(currentUser);
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is logged and reported, the user is logged out, and
                        // the record is cleared so the same token is not tried again.
                        var message = "SingleSignOn by token failed.";
                        logger.LogInfo(message, ex);
                        telemetry.SendException(message, ex);
                        await brivoViaService.TryLogout();

                        singleSignStore.Clear();
                    }
                }
            }
            else if (currentUser.IsLogged)
            {
                // User was logged in via single sign on, but token is no longer available
                // The session may have been invalidated. Sign out the user.
                await TrySingleSignOut(currentUser);
            }
        }
        finally
        {
            reentrancyGuard.Release();
        }
    }

    private void SingleSignStoreInfoChanged(object sender, EventArgs e)
    {
        // Wraps the pass in a parameterless local function that the dispatcher can queue; the
        // event handler does not wait for it.
        async void HandleSingleSignOnInfoAsync()
        {
            await HandleSingleSignOnInfo();
        }

        dispatcher.InvokeAsync(HandleSingleSignOnInfoAsync);
    }

    /// <summary>
    /// Does nothing when the snapshot shows no logged-in user.
    /// </summary>
    private async Task TrySingleSignOut(User currentUser)
    {
        if (currentUser.IsLogged)
        {
            logger.LogInfo("Log out current user due to single sign on fail.");
            await brivoViaService.TrySingleSignOut();
        }
    }
}
