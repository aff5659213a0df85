/*
 * Contract supplying configured URLs: account dashboard, TelreZo download, contact support and
 * what's new.
 */
namespace MiraLor.TagManager.Providers.AppLinks;

public interface IAppLinksConfigProvider
{
    string GetAccountDashboardUrl();
    string GetTelreZoDownloadUrl();
    string GetContactSupportUrl();
    string GetWhatIsNewUrl();
}
