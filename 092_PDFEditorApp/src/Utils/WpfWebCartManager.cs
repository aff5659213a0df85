/*
 * Connects the web-cart manager to win-back availability. The base reads the current win-back
 * state through the override, and every Changed event from the availability object is passed on as
 * a cart "change" notification. The subscription is made in the constructor.
 */
using System;
using MiraLor.AppMode;
using OfficeSuite.FeatureUtils.GoPremium;
using PDFEditorApp.InApps;
using PDFEditorApp.TagManager.Configurations;

namespace PDFEditorApp.Utils
{
    public class WpfWebCartManager : WebCartManager
    {
        private readonly IWinbackAvailability winbackAvailability;

        public WpfWebCartManager(
            WebCartMessageExecutor executor,
            IWebView2CartConfigProvider cartProvider,
            ApplicationMode applicationMode,
            IWinbackAvailability winbackAvailability)
            : base(executor, cartProvider, applicationMode)
        {
            this.winbackAvailability = winbackAvailability;
            // Subscribed for the lifetime of this manager; the handler only forwards a change
            // action.
            winbackAvailability.Changed += WinbackAvailability_Changed;
        }

        protected override WinbackState GetWinbackState()
        {
            return winbackAvailability.State;
        }

        private void WinbackAvailability_Changed(object sender, EventArgs e)
        {
            // A cart change is raised for any availability change, whatever its details.
            OnCartChanged(new WebCartModeChangedArgs(CartAction.change));
        }
    }
}
