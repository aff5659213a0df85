using System;
using System.Threading.Tasks;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using QuareFen.BrivoVia;

namespace MiraLor.CommandLine.Commands
{
    /// <summary>
    /// Started with an activation key (--activation-key): opens the activate-with-key wizard with
    /// the key filled in. The key is not activated here; the wizard checks it with the account
    /// service as when the user types it.
    /// </summary>
    public class ActivationKeyCommand : IStartupCommand
    {
        private const string TriggeredBy = "command_line";

        private readonly string activationKey;

        /// <summary>
        /// The account service is the wizard's own concern (it signs the user in when activating
        /// needs it), so it is not kept here.
        /// </summary>
        public ActivationKeyCommand(string activationKey, IBrivoViaService brivoViaService)
        {
            this.activationKey = activationKey ?? throw new ArgumentNullException(nameof(activationKey));
        }

        public Task Execute()
        {
            new CommonDialogService().ShowActivateWithKeyDialog(new ActivateKeyDialogParameters(TriggeredBy, activationKey));
            return Task.CompletedTask;
        }
    }
}
