/*
 * Startup command that starts the extend-license flow on the winback activator; the activator call
 * is synchronous, so Execute hands back an already completed task.
 */
using System.Threading.Tasks;
using MiraLor.Controls.Dialogs.Winback;

namespace MiraLor.CommandLine.Commands
{
    internal class ShowExtendLicenseDialogCommand: IStartupCommand
    {
        private readonly IWinbackActivator winbackActivator;

        public ShowExtendLicenseDialogCommand(IWinbackActivator winbackActivator)
        {
            this.winbackActivator = winbackActivator;
        }

        public Task Execute()
        {
            winbackActivator.ActivateExtendLicense();
            return Task.CompletedTask;
        }
    }
}
