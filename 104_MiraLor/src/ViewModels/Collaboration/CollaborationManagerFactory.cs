/*
 * Chooses the collaboration manager: a full CollaborationManager only when a delegate factory is
 * given and the server URL is usable, otherwise a NoCollaborationManager that needs only the UI
 * interactions.
 */
namespace MiraLor.ViewModels.Collaboration
{
    using System;
    using QuareFen.Core;
    using QuareFen.Core.AppService;
    using QuareFen.Core.Contracts.Interfaces;
    using QuareFen.BrivoVia;
    using QuareFen.BrivoVia.DeviceIdentification;
    using QuareFen.Telemetry;
    using MiraLor.Cloud;
    using MiraLor.TagManager.Providers.Collaboration;
    using OfficeSuite.Settings;

    public static class CollaborationManagerFactory
    {
        /// <summary>
        /// Setting the server url to this value disables collaboration.
        /// </summary>
        public const string DisableCollaborationUrl = "no://collaboration";

        public static ICollaborationManager CreateCollaborationManager(
            CollaborationDelegateFactory delegateFactory,
            string collaborationServerUrl,
            ServiceLauncherFactory launcherFactory,
            ILogger logger,
            ISharedSettingsRepository sharedSettingsRepository,
            ICollaborationUIInteractions ui,
            IAutoSaveConfigurationProvider autoSaveConfig,
            IBrivoViaService brivoViaService,
            ITelemetry telemetry,
            Func<IProfileImages> profileImages,
            IDeviceIdService deviceIdService)
        {
            if (delegateFactory != null && IsServerWithCollaboration(collaborationServerUrl))
            {
                return new CollaborationManager(delegateFactory,
                    collaborationServerUrl,
                    launcherFactory,
                    logger,
                    sharedSettingsRepository,
                    ui,
                    autoSaveConfig,
                    brivoViaService,
                    telemetry,
                    profileImages, deviceIdService);
            }

            return new NoCollaborationManager(ui);
        }

        private static bool IsServerWithCollaboration(string url)
        {
            return !string.IsNullOrEmpty(url) && !CollaborationManagerFactory.DisableCollaborationUrl.Equals(url);
        }
    }
}
