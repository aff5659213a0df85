/*
 * Supplies in-app ids for the UWP build from the config provider. Each call reads the current
 * configuration, so results follow configuration updates. The list always has three entries:
 * premium, ultimate and one-off. The featured in-app is the ultimate one.
 */
using JetBrains.Annotations;
using MiraLor.TagManager.Providers;
using MiraLor.TagManager.Providers.InApps;
using PDFEditorApp.TagManager.Configurations;
using System;
using System.Collections.Generic;

namespace PDFEditorApp.InApps
{
    [UsedImplicitly]
    public class UwpPdfExtraInAppsProvider : IInApps, IChangeable, IFeaturedInApp
    {
        private readonly IUwpInAppsConfigProvider inAppsConfigProvider;

        public event EventHandler Changed;

        public UwpPdfExtraInAppsProvider(IUwpInAppsConfigProvider inAppsConfigProvider)
        {
            this.inAppsConfigProvider = inAppsConfigProvider;
        }

        public IEnumerable<string> InApps()
        {
            var uwpInAppsConfig = inAppsConfigProvider.GetUwpInAppsConfig();
            return new List<string>
            {
                uwpInAppsConfig.PremiumInApp,
                uwpInAppsConfig.UltimateInApp,
                uwpInAppsConfig.OneOffInApp
            };
        }

        public string GetFeaturedInApp() => inAppsConfigProvider.GetUwpInAppsConfig().UltimateInApp;
    }
}
