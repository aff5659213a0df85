using System.Threading;
using System.Threading.Tasks;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.Utils;

namespace MiraLor.PostLoadActions
{
    /// <summary>
    /// Startup action: when the install stored an activation key, opens the activate-with-key
    /// wizard with it, which checks the key as a user-entered one would be.
    /// </summary>
    public class AutoActivationAction : IAction
    {
        private readonly IActivateKeyDialogService dialogService;

        public AutoActivationAction(IActivateKeyDialogService dialogService)
        {
            this.dialogService = dialogService;
        }

        public Task<bool> ExcecuteAsync(CancellationToken token)
        {
            if (token.IsCancellationRequested
                || !new QuarefenRegistries().TryGetActivationKey(out string activationKey)
                || string.IsNullOrWhiteSpace(activationKey))
            {
                return Task.FromResult(false);
            }

            dialogService.ShowActivateWithKeyDialog(new ActivateKeyDialogParameters("AutoActivation", activationKey));
            return Task.FromResult(true);
        }
    }
}
