namespace SynchronizerApp.Web;

using MiraLor.OfficeSuiteUrl;

/// <summary>
/// Builds web drive links; every async builder takes the account and a token.
/// </summary>
public interface ISynchronizerUrlBuilder : IHelpCenterUrlBuilder
{
    /// <summary>
    /// Points at one cloud file by its key.
    /// </summary>
    Task<string> BuildViewInWebUrl(string account, string token, string cloudFileKey, CancellationToken ct);

    Task<string> BuildOpenWebDriveUrl(string account, string token, CancellationToken ct);

    Task<string> BuildOpenWebDriveBinUrl(string account, string token, CancellationToken ct);

    Task<string> BuildManageAccountUrl(string account, string token, CancellationToken ct);

    /// <summary>
    /// triggeredBy takes a TelreZoTriggeredBy label so the upgrade page receives the entry point.
    /// </summary>
    Task<string> BuildUpgradeUrl(string account, string token, string triggeredBy, string deviceId, CancellationToken ct);

    /// <summary>
    /// The only builder that is synchronous and takes no account.
    /// </summary>
    string BuildDownloadOfficeSuite();
}
