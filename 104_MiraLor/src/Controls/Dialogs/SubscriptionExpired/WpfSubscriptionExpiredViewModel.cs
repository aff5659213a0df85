using System.Windows.Input;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.Utils.Analytics;
using Prism.Commands;

namespace MiraLor.Controls.Dialogs.SubscriptionExpired
{
    /// <summary>
    /// Tells the user of the desktop build that the subscription has expired: Renew opens the
    /// premium offers, Activate the key activation, both after the dialog has closed.
    /// </summary>
    public class WpfSubscriptionExpiredViewModel : DialogAware
    {
        private const string TriggeredBy = "GoPremiumExpired";

        private readonly IUpgrader upgrader;
        private readonly IActivateKeyDialogService activateKeyDialogService;

        public WpfSubscriptionExpiredViewModel(IUpgrader upgrader, IActivateKeyDialogService activateKeyDialogService)
        {
            this.upgrader = upgrader;
            this.activateKeyDialogService = activateKeyDialogService;

            RenewCommand = new DelegateCommand(Renew);
            ActivateCommand = new DelegateCommand(Activate);
        }

        public ICommand RenewCommand { get; }

        public ICommand ActivateCommand { get; }

        private void Renew()
        {
            RaiseRequestClose(null);
            upgrader.ShowPremiumOffers(false, TriggeredBy, new GA4UserFlowData("Comparison table", TriggeredBySource.expired_subscription));
        }

        private void Activate()
        {
            RaiseRequestClose(null);
            activateKeyDialogService.ShowActivateWithKeyDialog(new ActivateKeyDialogParameters(TriggeredBy));
        }
    }
}
