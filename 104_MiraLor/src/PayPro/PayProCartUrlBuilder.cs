/*
 * Builds the query parameters that are appended to the PayPro checkout URL. Both public overloads
 * use BuildParameters, which collects the click source, discount, A/B group, flow, trial flag,
 * in-app item, device and tracking ids, device environment data, partner channel, values read from
 * the local registries, product name, app id and backend stage. The logged-in overload then adds
 * an exchange code and an account id obtained from the backend. Parameters are joined onto the
 * given URL with '&', so the caller's URL must already contain a query part.
 */
using MiraLor.Device;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Partners;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.ProductName;
using OfficeSuite.BrivoVia.Contracts;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.PayPro
{
    public class PayProCartUrlBuilder : IPayProCartUrlBuilder
    {
        private readonly IPartnerProvider partnerProvider;
        private readonly IProductNameProvider productNameProvider;
        private readonly IAppInfo appInfo;
        private readonly IBrivoVia brivoVia;
        /// <summary>
        /// Created here rather than injected. It is read for the first startup date, the referrer,
        /// the installer id and the installer analytics id.
        /// </summary>
        private readonly QuarefenRegistries registries;

        public PayProCartUrlBuilder(IPartnerProvider partnerProvider, IProductNameProvider productNameProvider, IAppInfo appInfo, IBrivoVia brivoVia)
        {
            // The partner and product name providers are checked for null when the builder is
            // constructed.
            this.partnerProvider = partnerProvider ?? throw new ArgumentNullException(nameof(partnerProvider));
            this.productNameProvider = productNameProvider ?? throw new ArgumentNullException(nameof(productNameProvider));
            this.appInfo = appInfo;
            this.brivoVia = brivoVia;
            this.registries = new QuarefenRegistries();
        }

        public async Task<string> BuildCartUrl(string account, string token, string checkoutUrl, string clickedBy, string discountCode, string deviceId,
            string abTestGroup, string inApp, bool isTrialAvailable, string flow, string guid, CancellationToken ct)
        {
            // The common parameters come first. The logged-in ones are appended only when
            // GetLoggedInParameters returns a non-blank string.
            var cartUrl = await BuildCartUrl(checkoutUrl, clickedBy, discountCode, deviceId, abTestGroup, inApp, isTrialAvailable, flow, guid, ct);
            var loggedInParameters = await GetLoggedInParameters(account, token, ct);

            if (!string.IsNullOrWhiteSpace(loggedInParameters))
            {
                cartUrl += $"&{loggedInParameters}";
            }

            return cartUrl;
        }

        public async Task<string> BuildCartUrl(string checkoutUrl, string clickedBy, string discountCode, string deviceId,
            string abTestGroup, string inApp, bool isTrialAvailable, string flow, string guid, CancellationToken ct)
        {
            var parameters = await BuildParameters(clickedBy, discountCode, deviceId, abTestGroup, inApp, isTrialAvailable, flow, guid);
            // The join uses '&', not '?', so checkoutUrl must already contain its own query part.
            return $"{checkoutUrl}&{parameters}";
        }

        private async Task<string> BuildParameters(string clickedBy, string discountCode, string deviceId,
            string abTestGroup, string inApp, bool isTrialAvailable, string flow, string guid)
        {
            var parametersBuilder = new PayProParametersBuilder();

            if (!string.IsNullOrWhiteSpace(clickedBy))
            {
                // The click source is prefixed with the analytics module string, so a click source
                // X is sent as ModuleString.X.
                clickedBy = $"{MSGA4Analytics.ModuleString}.{clickedBy}";
                parametersBuilder.AppendTriggeredBy(clickedBy);
            }

            if (!string.IsNullOrWhiteSpace(discountCode))
            {
                parametersBuilder.AppendDiscountCode(discountCode);
            }

            if (!string.IsNullOrWhiteSpace(abTestGroup))
            {
                parametersBuilder.AppendAbTestGroup(abTestGroup);
            }

            if (!string.IsNullOrWhiteSpace(flow))
            {
                parametersBuilder.AppendFlow(flow);
            }

            // The trial parameter is added with the value 1 only when a trial is available.
            // Otherwise it is left out.
            if (isTrialAvailable)
            {
                parametersBuilder.AppendTrial("1");
            }

            // These three values are appended without the blank check used for the optional values
            // above.
            parametersBuilder.AppendInAppId(inApp);
            parametersBuilder.AppendDeviceId(deviceId);
            parametersBuilder.AppendTrack(guid);

            // LoadAsync is awaited each time parameters are built, which is why BuildParameters is
            // async.
            var environmentInfo = await EnvironmentInfo.LoadAsync();
            parametersBuilder.AppendModel(environmentInfo.Model);
            parametersBuilder.AppendManufacturer(environmentInfo.Manufacturer);
            parametersBuilder.AppendVersionName(environmentInfo.AppVersion);
            parametersBuilder.AppendVersion(environmentInfo.BuildNumber);

            // The result of TryProvide is ignored. The channel is appended only when the out value
            // is not empty.
            partnerProvider.TryProvide(out var channel);
            if (!string.IsNullOrEmpty(channel))
            {
                parametersBuilder.AppendChannel(channel);
            }

            if (registries.TryReadStartupDate(out var firstStartDate))
            {
                // Counts whole days since the first startup, truncated. A first start 36 hours ago
                // gives 1.
                var daysCount = (DateTime.UtcNow - firstStartDate).Days;
                parametersBuilder.AppendDaysCountFromFirstStartup(daysCount);
            }

            if (registries.TryReadReferrer(out var referrer))
            {
                parametersBuilder.AppendReferrer(referrer);
            }

            if (registries.TryReadInstallerId(out var installerId))
            {
                parametersBuilder.AppendInstallerId(installerId);
            }

            if (registries.TryReadInstallerAnalyticsId(out var ga))
            {
                parametersBuilder.AppendGA(ga);
            }

            parametersBuilder.AppendWpfProduct(productNameProvider.GetName());
            parametersBuilder.AppendAppId(appInfo.AppId);

            // The stage is taken from whichever backend URL is configured.
            parametersBuilder.AppendStage(GetStage());

            return parametersBuilder.Build();
        }

        private async Task<string> GetLoggedInParameters(string account, string token, CancellationToken ct)
        {
            var loggedInParams = string.Empty;
            // The exchange code is requested even when the account is blank. It is used only if
            // both the code and the account are non-blank; otherwise an empty string is returned
            // and the caller appends nothing.
            var exchangeCode = await brivoVia.GetExchangeCode(account, token, "com.quarefen.web", ct);

            if (!string.IsNullOrWhiteSpace(exchangeCode) && !string.IsNullOrWhiteSpace(account))
            {
                PayProParametersBuilder parametersBuilder = new PayProParametersBuilder();
                parametersBuilder.AppendExchangeCode(exchangeCode);
                parametersBuilder.AppendAccountId(account);
                loggedInParams = parametersBuilder.Build();
            }

            return loggedInParams;
        }

        private string GetStage()
        {
            // The default is production. The experimental URL is checked before the test URL, so
            // if both hold the same address as the API URL, the stage is experimental.
            var stage = "production";

            if (AppConfiguration.BrivoViaApiUrl.Equals(AppConfiguration.BrivoViaExperimentalApiUrl))
            {
                stage = "experimental";
            }
            else if (AppConfiguration.BrivoViaApiUrl.Equals(AppConfiguration.BrivoViaTestApiUrl))
            {
                stage = "test";
            }

            return stage;
        }
    }
}
