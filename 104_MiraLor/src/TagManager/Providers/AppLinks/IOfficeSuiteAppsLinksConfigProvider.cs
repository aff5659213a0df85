/*
 * Contract supplying app download URLs, one of them direct, plus the plans URL used when a one-off
 * is downloaded.
 */
namespace MiraLor.TagManager.Providers.AppLinks;

public interface IOfficeSuiteAppsLinksConfigProvider
{
    string GetPdfExtraDirectDownloadUrl();
    string GetPdfExtraDownloadUrl();
    string GetOfficeSuite2020DownloadUrl();
    string GetOfficeSuite2021DownloadUrl();
    string GetOfficeSuitePlansWhenDownloadOneOffUrl();
}
