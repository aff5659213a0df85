using System;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.Controls.Dialogs.Login;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia;
using MiraLor.SingleSign;
using OfficeSuite.BrivoVia.Contracts;

namespace MiraLor.Automation
{
    /// <summary>
    /// Drives the DebugScreen "Log in" button programmatically so the user does
    /// not have to click it. Walks the exact same pipeline a manual login does:
    /// BrivoVia.Api.Login -> LoginDataHandler.HandleAsync (account handlers,
    /// InitializeAfterLogin, sync, subscription checks — all of it) and then
    /// the SingleSign Save that LoginServicesProvider performs after a manual
    /// login. Fire-and-forget; the dev automation skips it if a real user is
    /// already logged in.
    /// </summary>
    public class AutomationAutoLogin
    {
        private readonly IBrivoViaService brivoViaService;
        private readonly LoginDataHandler loginDataHandler;
        private readonly ILogger logger;
        private readonly Func<ISingleSignStore> singleSignStoreFactory;

        public AutomationAutoLogin(
            IBrivoViaService brivoViaService,
            LoginDataHandler loginDataHandler,
            ILogger logger,
            Func<ISingleSignStore> singleSignStoreFactory)
        {
            this.brivoViaService = brivoViaService;
            this.loginDataHandler = loginDataHandler;
            this.logger = logger;
            this.singleSignStoreFactory = singleSignStoreFactory;
        }

        public async Task Login(string account, string password, CancellationToken cancellationToken)
        {
            // Returns before any server call, so an existing real session is never replaced by the
            // automation account.
            if (brivoViaService.User.IsLogged)
            {
                logger.LogInfo("Automation login skiped because the user is already logged!");
                return;
            }

            logger.LogInfo("Starting automation login.");

            // The server login uses CancellationToken.None, so the caller's token only reaches the
            // handler step; a cancel cannot abort the credential request itself.
            var loginData = await brivoViaService.Api.Login(account, password, CancellationToken.None);

            // LoginKind.email and the "automation tests" source make this attempt run through the
            // handler exactly as a manual dialog login would.
            await loginDataHandler.HandleAsync(new SignInAttempt
            (
                loginData,
                OfficeSuite.BrivoVia.Data.LoginKind.email,
                false,
                "automation tests"
            ),
            cancellationToken);

            // LoginServicesProvider only does this on its manual-dialog path, so
            // the auto-login has to repeat it to leave the same persisted state.
            try
            {
                // A failed save is only logged, so the session stays logged in even when the
                // single-sign state was not persisted.
                singleSignStoreFactory().Save(loginData.AccountId, loginData.Token, OfficeSuite.BrivoVia.Data.LoginKind.email);
            }
            catch (Exception ex)
            {
                logger.LogWarn($"Single sign failed: {ex}");
            }
        }
    }
}
