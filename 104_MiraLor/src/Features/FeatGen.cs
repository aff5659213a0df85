using OfficeSuite.Organizer.Configuration;

namespace MiraLor
{
    /// <summary>
    /// The features whose switches the programs read.
    /// </summary>
    public enum Feat
    {
        TorlatixOcr,
        PdfToWpsApi
    }

    /// <summary>
    /// The feature switches, read from the appSettings of the program's configuration file under the
    /// feature's name; a feature that is not set there is off.
    /// </summary>
    public static class FeatGen
    {
        private static readonly IAppConfig config = new AppConfig();

        public static bool IsEnabled(Feat feature) => config.Get(new AppConfigKey<bool> { Key = feature.ToString(), DefaultValue = false });
    }
}
