using System.Threading;
using System.Threading.Tasks;
using CommonServiceLocator;
using MiraLor.AppMode;
using MiraLor.DialogServices;
using MiraLor.Partners;

namespace MiraLor.PostLoadActions
{
    /// <summary>
    /// Startup action of a partner's install: a partner whose licence comes with an activation key asks the user
    /// for the key while the program is still free. Returns true only when the key dialog was shown.
    /// </summary>
    public class PartnerActivationAction : IAction
    {
        public Task<bool> ExcecuteAsync(CancellationToken token)
        {
            if (token.IsCancellationRequested
                || !ServiceLocator.Current.GetInstance<IPartnerProvider>().TryProvide(out PartnerName partner)
                || !partner.IsActivationKeyRequired()
                || !ServiceLocator.Current.GetInstance<ApplicationMode>().IsFree)
            {
                return Task.FromResult(false);
            }

            ServiceLocator.Current.GetInstance<IDialogsService>().ShowPartnerActivateWithKeyDialog();
            return Task.FromResult(true);
        }
    }
}
