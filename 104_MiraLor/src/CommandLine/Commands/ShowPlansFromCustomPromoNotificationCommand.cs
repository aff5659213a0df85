/*
 * Startup command that passes control to the injected promo-plans activator and awaits its
 * Activate call, so any exception it raises surfaces through the returned task.
 */
using System.Threading.Tasks;
using MiraLor.BrivoVia.Upgrade;

namespace MiraLor.CommandLine.Commands
{
    public class ShowPlansFromCustomPromoNotificationCommand : IStartupCommand
    {
        private readonly IPromoPlansActivator promoPlansActivator;

        public ShowPlansFromCustomPromoNotificationCommand(IPromoPlansActivator promoPlansActivator)
        {
            this.promoPlansActivator = promoPlansActivator;
        }

        public async Task Execute()
        {
            await promoPlansActivator.Activate();
        }
    }
}
