using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;

namespace PDFEditorApp.Dialogs
{
    /// <summary>
    /// Starts the editor's upgrades: the go-premium command, a purchase of an in-app through the cart and the upgrade of a
    /// subscription the user already holds (WpfPdfEditorUpgraderViewModel).
    /// </summary>
    public interface IPdfExtraUpgrader
    {
        ICommand GoPremiumCommand { get; }

        Task UpgradeSubscription(string clickedBy, GA4UserFlowData userFlowData);

        Task Upgrade(string clickedBy, string inApp, bool isTrialAvailable, string discountCode, GA4UserFlowData userFlowData,
            CartRedirectParams cartRedirectParams = null);

        Task Upgrade(string clickedBy, string inApp, string discountCode, GA4UserFlowData userFlowData,
            CartRedirectParams cartRedirectParams, Func<Task> closeAction = null);
    }
}
