/*
 * Reads the A/B-test view mode from the tag manager XML file using the UWP configuration type. It
 * returns ViewModeConfiguration.Default when the file, its A/B-test section or the view mode is
 * null, or when a TagManagerLoadingException is thrown.
 */
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.ViewMode;

namespace MiraLor.AppMode.ViewModeConfigProvider
{
    public class UwpViewModeConfigurationProvider : IViewModeConfigurationProvider
    {
        public ViewModeConfiguration Provide()
        {
            var tagManagerSerializer = new TagManager.TagManagerXmlSerializer<UwpTagManagerConfiguration>(PathConstants.TagManagerConfigurationFile);

            try
            {
                // Any other exception type is not caught here and reaches the caller.
                return tagManagerSerializer.Load()?.ABTestsConfiguration?.ViewMode ?? ViewModeConfiguration.Default;
            }
            catch (TagManagerLoadingException e)
            {
                return ViewModeConfiguration.Default;
            }
        }
    }
}
