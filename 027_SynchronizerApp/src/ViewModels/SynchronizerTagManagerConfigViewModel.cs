/*
 * Builds test actions for a tag manager configuration screen. Each private method captures a
 * config provider and returns an action that, when run, reads one link or configuration from it
 * and sends the result to output. The two configuration overloads also tell SendToOutput whether
 * the value equals the default for the matching platform: WPF for the side-loading provider and
 * UWP for the store provider.
 */
using QuareFen.Windows;
using MiraLor.Dialogs.ViewModels;
using OfficeSuite.TagManager.Synchronizer;
using Synchronizer.Apps.Common.TagManager;
using SynchronizerApp.TagManager;
using System;

namespace SynchronizerApp.ViewModels
{
    public class SynchronizerTagManagerConfigViewModel : TestConfigsBaseViewModel
    {
        private readonly IDeploymentContext deploymentContext;
        private SideLoadingSynchronizerMTMConfigProvider sideLoadingProvider;
        private MicrosoftStoreSynchronizerMTMConfigProvider microsoftStoreProvider;

        public SynchronizerTagManagerConfigViewModel(IDeploymentContext deploymentContext)
        {
            this.deploymentContext = deploymentContext;
        }

        /// <summary>
        /// The provider is read when the action runs, not when it is built, so each run shows the
        /// current value.
        /// </summary>
        private Action ShowOfficeSuiteDownloadUrl(ISynchronizerAppLinksConfigProvider provider)
        {
            return () =>
            {
                var url = provider.GetOfficeSuiteDownloadUrl();
                SendToOutput(url);
            };
        }

        private Action ShowTelreZoPlansUrl(ISynchronizerAppLinksConfigProvider provider)
        {
            return () =>
            {
                var url = provider.GetTelreZoPlansUrl();
                SendToOutput(url);
            };
        }

        private Action ShowTelreZoDownloadUrl(MiraLor.TagManager.Providers.AppLinks.IAppLinksConfigProvider provider)
        {
            return () =>
            {
                var url = provider.GetTelreZoDownloadUrl();
                SendToOutput(url);
            };
        }

        private Action ShowAccountDashboardUrl(MiraLor.TagManager.Providers.AppLinks.IAppLinksConfigProvider provider)
        {
            return () =>
            {
                var url = provider.GetAccountDashboardUrl();
                SendToOutput(url);

            };
        }

        private Action ShowSynchronizerConfiguration(SideLoadingSynchronizerMTMConfigProvider provider)
        {
            return () =>
            {
                var config = provider.GetSynchronizerConfiguration();
                // True marks a side-loading configuration that equals the WPF default.
                SendToOutput(config, config == WpfSynchronizerConfiguration.Default);
            };
        }

        private Action ShowSynchronizerConfiguration(MicrosoftStoreSynchronizerMTMConfigProvider provider)
        {
            return () =>
            {
                var config = provider.GetSynchronizerConfiguration();
                // True marks a store configuration that equals the UWP default.
                SendToOutput(config, config == UwpSynchronizerConfiguration.Default);
            };
        }

    }
}
