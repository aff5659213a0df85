/*
 * Abstracts how callers obtain the URLs configuration object.
 */
using OfficeSuite.TagManager.URLs;

namespace MiraLor.OfficeSuiteUrl
{
    public interface IURLsConfigurationProvider
    {
        URLsConfiguration GetUrlsConfig();
    }
}
