using System;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.BrivoVia;
using QuareFen.Core.Contracts.Interfaces;

namespace MiraLor.PostLoadActions
{
    /// <summary>
    /// Startup action: refreshes the saved sign-in, so the actions after it (auto-activation)
    /// see the account's current state. Does nothing when no account is signed in.
    /// </summary>
    public class AutoLoginAction : IAction
    {
        private readonly IBrivoViaService brivoViaService;
        private readonly ILogger logger;

        public AutoLoginAction(IBrivoViaService brivoViaService, ILogger logger)
        {
            this.brivoViaService = brivoViaService;
            this.logger = logger;
        }

        public async Task<bool> ExcecuteAsync(CancellationToken token)
        {
            if (brivoViaService.User == null || token.IsCancellationRequested)
            {
                return false;
            }

            try
            {
                await brivoViaService.RefreshLogin();
                return true;
            }
            catch (Exception e)
            {
                logger.LogError("Auto-login failed.", e);
                return false;
            }
        }
    }
}
