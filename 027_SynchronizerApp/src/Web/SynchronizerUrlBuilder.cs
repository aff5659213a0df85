/*
 * Builds the web addresses the application opens: drive, bin, file location, account management,
 * upgrade plans, help center and the suite download page. Every builder that needs an exchange
 * code requests it for the account and token with the same web client identifier. Most of them
 * pass that code with the account to the suite URL builder. The upgrade URL instead assembles its
 * own query parameters from device and app details, and the download link needs no code at all.
 * Cancellation tokens are passed through to the exchange code and file detail requests.
 */
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Utils;
using QuareFen.Windows;
using QuareFen.Windows.Device;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.OfficeSuiteUrl;
using MiraLor.TagManager.Providers.AppLinks;
using OfficeSuite.Localization;
using OfficeSuite.BrivoVia.Contracts;
using Synchronizer.Apps.Common.TagManager;

namespace SynchronizerApp.Web;

public class SynchronizerUrlBuilder : ISynchronizerUrlBuilder, IHelpCenterUrlBuilder
{
    private readonly IBrivoVia            brivoVia;
    private readonly IOfficeSuiteUrlBuilder builder;
    private readonly IAppLinksConfigProvider appLinksProvider;
    private readonly ISynchronizerAppLinksConfigProvider synchronizerAppLinksProvider;

    public SynchronizerUrlBuilder(IBrivoVia brivoVia, IOfficeSuiteUrlBuilder builder, IAppLinksConfigProvider appLinksProvider, ISynchronizerAppLinksConfigProvider synchronizerAppLinksProvider)
    {
        this.brivoVia      = brivoVia;
        this.builder        = builder;
        this.appLinksProvider = appLinksProvider;
        this.synchronizerAppLinksProvider = synchronizerAppLinksProvider;
    }
    
    public async Task<string> BuildViewInWebUrl(string account, string token, string cloudFileKey, CancellationToken ct)
    {   
        // The account is passed twice, once with the token and once beside the file key.
        var fileDetails = await brivoVia.FileDetails(account, token, account, cloudFileKey, ct);
        // The URL points at the file's parent folder; with no parent the key is null, and the
        // result is the same kind of drive-root address that BuildOpenWebDriveUrl builds.
        var rootFolderKey = fileDetails.Parent?.Key;

        var exchangeCode = await GetExchangeCodeForWeb(account, token, ct);
        var userData = new UserData(exchangeCode, account);
        
        return builder.BuildBrowserDriveUrl(rootFolderKey, userData);
    }

    public async Task<string> BuildOpenWebDriveUrl(string account, string token, CancellationToken ct)
    {
        var exchangeCode = await GetExchangeCodeForWeb(account, token, ct);
        var userData = new UserData(exchangeCode, account);
        
        return builder.BuildBrowserDriveUrl(null, userData);
    }

    public async Task<string> BuildOpenWebDriveBinUrl(string account, string token, CancellationToken ct)
    {
        var exchangeCode = await GetExchangeCodeForWeb(account, token, ct);
        var userData = new UserData(exchangeCode, account);

        return builder.BuildBrowserDriveBinUrl(userData);
    }

    public async Task<string> BuildManageAccountUrl(string account, string token, CancellationToken ct)
    {
        var dashboardUrl = appLinksProvider.GetAccountDashboardUrl();
        var exchangeCode = await GetExchangeCodeForWeb(account, token, ct);
        
        return builder.BuildManageAccountUrl(dashboardUrl, exchangeCode, account);
    }
    
    public async Task<string> BuildUpgradeUrl(string account, string token, string triggeredBy, string deviceId, CancellationToken ct = default)
    {
        // Both requests start before either is awaited, so loading device info and fetching the
        // exchange code run concurrently.
        var infoTask         = EnvironmentInfo.LoadAsync();
        var xchangeCodeTask  = brivoVia.GetExchangeCode(account, token, "com.quarefen.web", ct);

        // After WhenAll both tasks are complete, so the two awaits below only unwrap results; if
        // either request failed, WhenAll has already thrown.
        await Task.WhenAll(infoTask, xchangeCodeTask);
        
        var deviceInfo   = await infoTask;
        var exchangeCode = await xchangeCodeTask;

        var parametersBuilder = new ParametersBuilder();
        parametersBuilder.AppendAccountId(account);
        parametersBuilder.AppendExchangeCode(exchangeCode);
        parametersBuilder.AppendModel(deviceInfo.Model);
        parametersBuilder.AppendManufacturer(deviceInfo.Manufacturer);
        parametersBuilder.AppendVersion(deviceInfo.BuildNumber);
        parametersBuilder.AppendVersionName(deviceInfo.AppVersion);
        parametersBuilder.AppendTriggeredBy(triggeredBy);
        parametersBuilder.AppendDeviceId(deviceId);
        parametersBuilder.AppendInApp();
        var innerParameters = parametersBuilder.Build();
        
        // The upgrade address comes from the link configuration, and UrlBuilder combines it with
        // the parameter string built above.
        var upgradeUrl    = synchronizerAppLinksProvider.GetTelreZoPlansUrl();

        var urlBuilder    = new UrlBuilder();
        return urlBuilder.Build(upgradeUrl, innerParameters);
    }

    public string BuildDownloadOfficeSuite()
    {
        // Store installs get a store product link; every other deployment gets the download page
        // with the app id, running version and language appended.
        if (DeploymentTypeDetector.DeploymentType.IsMicrosoftStore())
        {
            return "ms-windows-store://pdp/?productid=STORE_PRODUCT_ID";
        }
        var appInfo     = new SideloadingSynchronizerAppInfo();
        var appVersion  = ApplicationVersion.GetCurrentExecutingVersion().ToString();
        var parametersBuilder = new ParametersBuilder();
        parametersBuilder.AppendApp(appInfo.AppId);
        parametersBuilder.AppendVersion(appVersion);
        parametersBuilder.AppendLanguage(FourLetterLanguageProvider.Instance.Code);
        string innerParameters = parametersBuilder.Build();
        var downloadPageLink =  synchronizerAppLinksProvider.GetOfficeSuiteDownloadUrl();
        // The parameters are joined with '&' rather than '?', so they follow the link's own query
        // parameters.
        return downloadPageLink + "&" + innerParameters;
    }

    public string BuildHelpCenterUrl(string domain, string exchangeCodeParameters)
    {
        return builder.BuildHelpCenterUrl(domain, exchangeCodeParameters);
    }
    
    /// <summary>
    /// Shared by the drive, bin, file and account builders, so they all request the code with one
    /// client identifier.
    /// </summary>
    private Task<string> GetExchangeCodeForWeb(string account, string token, CancellationToken ct)
    {
        return brivoVia.GetExchangeCode(account, token, "com.quarefen.web", ct);
    }
}
