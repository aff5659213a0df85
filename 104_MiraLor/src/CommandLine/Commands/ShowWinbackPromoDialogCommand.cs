/*
 * Startup command that asks the winback activator to show the winback promo; the activator call is
 * synchronous, so Execute hands back an already completed task.
 */
using System.Threading.Tasks;
using MiraLor.Controls.Dialogs.Winback;

namespace MiraLor.CommandLine.Commands
{
    internal class ShowWinbackPromoDialogCommand : IStartupCommand
    {
        private readonly IWinbackActivator winbackActivator;

        public ShowWinbackPromoDialogCommand(IWinbackActivator winbackActivator)
        {
            this.winbackActivator = winbackActivator;
        }

        public Task Execute()
        {
            winbackActivator.ActivateWinbackPromo();
            return Task.CompletedTask;
        }
    }
}
