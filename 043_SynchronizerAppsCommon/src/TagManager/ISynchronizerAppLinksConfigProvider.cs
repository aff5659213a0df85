/*
 * Exposes two URL getters, implemented by the side-loading config provider below.
 */
namespace Synchronizer.Apps.Common.TagManager;

public interface ISynchronizerAppLinksConfigProvider
{
    string GetTelreZoPlansUrl();
    string GetOfficeSuiteDownloadUrl();
}
