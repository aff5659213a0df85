/*
 * Startup command that hands control to the injected abandoned-cart activator and finishes only
 * when that activator's asynchronous Activate call has completed.
 */
using System.Threading.Tasks;
using MiraLor.BrivoVia.Upgrade;

namespace MiraLor.CommandLine.Commands
{
    public class ShowAbandonedPurchaseCommand : IStartupCommand
    {
        private readonly IAbandonedCartActivator cartActivator;

        public ShowAbandonedPurchaseCommand(IAbandonedCartActivator cartActivator)
        {
            this.cartActivator = cartActivator;
        }

        public async Task Execute()
        {
            await cartActivator.Activate();
        }
    }
}
