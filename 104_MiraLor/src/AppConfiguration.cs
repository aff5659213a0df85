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
        /// The base address of the tag-manager configuration service; none is set by default.
        /// </summary>
        public static string TagManagerUrl => config.Get(new AppConfigKey<string> { Key = nameof(TagManagerUrl) });
    }
}
