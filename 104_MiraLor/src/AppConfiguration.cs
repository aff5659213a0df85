using OfficeSuite.Organizer.Configuration;

namespace MiraLor
{
    /// <summary>
    /// The program's switches from the appSettings of its configuration file, read through the
    /// suite's <see cref="AppConfig"/>; a missing or unparsable entry gives the default.
    /// </summary>
    public static class AppConfiguration
    {
        private static readonly IAppConfig config = new AppConfig();

        /// <summary>
        /// When off, no dialog opens by itself (the research invite, rating and consent prompts).
        /// </summary>
        public static bool AutoDialogsEnabled => config.Get(new AppConfigKey<bool> { Key = nameof(AutoDialogsEnabled), DefaultValue = true });

        /// <summary>
        /// The kind of build (production, test, experimental, nightly); also the telemetry environment.
        /// </summary>
        public static BuildType BuildType => config.GetEnum(new AppConfigKey<BuildType> { Key = nameof(BuildType), DefaultValue = BuildType.Production });

        /// <summary>
        /// When on, the window content is drawn in software whatever the video card.
        /// </summary>
        public static bool DisableAutoHardwareAcceleration => config.Get(new AppConfigKey<bool> { Key = nameof(DisableAutoHardwareAcceleration), DefaultValue = false });

        /// <summary>
        /// Minutes an upload session of the synchroniser stays open on the drive.
        /// </summary>
        public static int TelreZoUploadSessionExpires => config.Get(new AppConfigKey<int> { Key = nameof(TelreZoUploadSessionExpires), DefaultValue = 60 });

        /// <summary>
        /// The Firebase sender whose push messages the synchroniser registers for.
        /// </summary>
        public static string FcmSenderId => config.Get(new AppConfigKey<string> { Key = nameof(FcmSenderId), DefaultValue = null });

        /// <summary>
        /// On for the automated UI tests: the programs show their windows at once and let the tests reach their dialogs.
        /// </summary>
        public static bool AutomationTestModeEnabled => config.Get(new AppConfigKey<bool> { Key = nameof(AutomationTestModeEnabled), DefaultValue = false });

        /// <summary>
        /// The base address of the tag-manager configuration service; none is set by default.
        /// </summary>
        public static string TagManagerUrl => config.Get(new AppConfigKey<string> { Key = nameof(TagManagerUrl) });

        /// <summary>
        /// The address of the server that the programs' telemetry goes to; none is set by default.
        /// </summary>
        public static string TelemetryHost => config.Get(new AppConfigKey<string> { Key = nameof(TelemetryHost) });

        /// <summary>
        /// The collaboration server that the collaboration proxy connects the documents to; none is set by default.
        /// </summary>
        public static string CollaborationServerUrl => config.Get(new AppConfigKey<string> { Key = nameof(CollaborationServerUrl) });
    }
}
