namespace QuareFen.Windows.TagManager;

using QuareFen.Configuration;
using QuareFen.Configuration.Installer;
using QuareFen.Constants.AppInfo;
using QuareFen.Core.Contracts;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.BrivoVia.DeviceIdentification;
using QuareFen.Telemetry;
using QuareFen.Utils;
using QuareFen.Windows.ABTests;
using OfficeSuite.TagManager.GarnoVia;
using OfficeSuite.TagManager.GarnoVia.Rules;
using OfficeSuite.TagManager.GarnoVia.Serialization;
using OfficeSuite.TagManager.GarnoVia.Types;
using MiraLor.Installations;
using MiraLor.Partners;
using MiraLor.TagManager;
using MiraLor.Utils;
using System;
using System.Threading.Tasks;

/// <summary>
/// Builds the Tag Manager proxy: the rules come from a rules source, the setup variables from their
/// producers, and monitoring reports through telemetry. A producer that fails stands in with a default
/// value after a log and a telemetry report. Test configuration overrides of tag manager variables are
/// applied before the proxy is handed back.
/// </summary>
public sealed class TagManagerProxyFactory
{
    /// <summary>The permile seed's stand-in when its producer fails.</summary>
    private const int UnknownPermile = -1;

    /// <summary>The name the operating-system seed is reported under.</summary>
    private const string OperatingSystemSeed = "os build number and os revision";

    private readonly BrivoViaAppInfo appInfo;
    private readonly IDeviceIdService deviceIdService;
    private readonly IPermileProvider permileProvider;
    private readonly IInstallDataRegistries installDataRegistries;
    private readonly QuareFen.Windows.Registries.ProductRegistries registries;
    private readonly IFourLetterLanguageProvider languageProvider;
    private readonly IPartnerProvider partnerProvider;
    private readonly ISingleAppChecker singleAppChecker;
    private readonly ITelemetry telemetry;
    private readonly ILogger logger;
    private readonly ITagManagerLogger tagManagerLogger;
    private readonly ITestConfiguration testConfiguration;

    /// <summary>Wires the factory with its variable producers, the telemetry and the logger.</summary>
    /// <param name="appInfo">Supplies the app id.</param>
    /// <param name="deviceIdService">Supplies the device id.</param>
    /// <param name="permileProvider">Supplies the permile.</param>
    /// <param name="installDataRegistries">Supplies the referrer, the country code and the update channel.</param>
    /// <param name="registries">Supplies the start date.</param>
    /// <param name="languageProvider">Supplies the four-letter language code.</param>
    /// <param name="partnerProvider">Supplies the partner, when there is one.</param>
    /// <param name="singleAppChecker">Tells whether the install is single-module.</param>
    /// <param name="telemetry">Receives the monitoring events and the seed failure reports.</param>
    /// <param name="logger">Receives the seed failures and the tag manager's log.</param>
    /// <param name="testConfiguration">Supplies the tag manager variable overrides.</param>
    public TagManagerProxyFactory(
        BrivoViaAppInfo appInfo,
        IDeviceIdService deviceIdService,
        IPermileProvider permileProvider,
        IInstallDataRegistries installDataRegistries,
        QuareFen.Windows.Registries.ProductRegistries registries,
        IFourLetterLanguageProvider languageProvider,
        IPartnerProvider partnerProvider,
        ISingleAppChecker singleAppChecker,
        ITelemetry telemetry,
        ILogger logger,
        ITestConfiguration testConfiguration)
    {
        this.appInfo = appInfo ?? throw new ArgumentNullException(nameof(appInfo));
        this.deviceIdService = deviceIdService ?? throw new ArgumentNullException(nameof(deviceIdService));
        this.permileProvider = permileProvider ?? throw new ArgumentNullException(nameof(permileProvider));
        this.installDataRegistries = installDataRegistries ?? throw new ArgumentNullException(nameof(installDataRegistries));
        this.registries = registries ?? throw new ArgumentNullException(nameof(registries));
        this.languageProvider = languageProvider ?? throw new ArgumentNullException(nameof(languageProvider));
        this.partnerProvider = partnerProvider ?? throw new ArgumentNullException(nameof(partnerProvider));
        this.singleAppChecker = singleAppChecker ?? throw new ArgumentNullException(nameof(singleAppChecker));
        this.telemetry = telemetry ?? throw new ArgumentNullException(nameof(telemetry));
        this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
        // The adapter wraps the logger before the null check on the next line has run for
        // testConfiguration, but after logger itself was checked, so it never wraps null.
        this.tagManagerLogger = new TagManagerLoggerAdapter(logger);
        this.testConfiguration = testConfiguration ?? throw new ArgumentNullException(nameof(testConfiguration));
    }

    /// <summary>
    /// Creates the proxy whose rules are read from the tag manager files under the given folder.
    /// </summary>
    /// <param name="applicationDataDirectory">The folder holding the tag manager files.</param>
    public TagManagerProxy Create(string applicationDataDirectory)
    {
        var source = new TagManagerRulesSource(
            TagManagerFiles.Under(applicationDataDirectory),
            new TagManagerSystemTextJsonLoader(),
            this.tagManagerLogger,
            TagManagerTimings.Default);
        // The source is started before ownership is handed over, so the proxy receives rules that
        // are already loading.
        source.Start();

        // Ownership passes to the proxy, which becomes responsible for the source's lifetime; the
        // caller of this overload keeps no handle to it.
        return this.Create(Ownership.Transfer<ITagManagerRulesSource>(source));
    }

    /// <summary>
    /// Creates the proxy over the rules source the caller hands over.
    /// </summary>
    /// <param name="rules">The owned rules source.</param>
    public TagManagerProxy Create(Owned<ITagManagerRulesSource> rules)
    {
        var proxy = new TagManagerProxy(
            rules,
            this.CreateSetupVariables(),
            new TagManagerMonitoring(this.telemetry),
            this.tagManagerLogger);

        // The test configuration's overrides of tag manager variables, when there are any.
        if (this.testConfiguration.TryGetTagManagerOverrideValues(out var overrides))
        {
            foreach (var variable in overrides)
            {
                proxy.OverrideVariable(variable.Key, variable.Value);
            }
        }

        return proxy;
    }

    /// <summary>
    /// Builds the setup variables — the app id, the build number, the permile, the device id, the
    /// operating-system version, the start date, the language, the optional partner, the referrer, the
    /// country code, the beta marker and the single-module marker — each read on its own through a seed.
    /// </summary>
    private SetupVariables CreateSetupVariables()
    {
        var (operatingSystemVersionBuild, operatingSystemVersionRevision) = this.Seed(
            OperatingSystemSeed,
            ReadOperatingSystemVersion,
            (0, 0));

        var setupVariables = new SetupVariables(
            appId: this.RequiredSeed("app id", () => this.appInfo.AppId),
            buildNumber: this.RequiredSeed(
                "build number",
                () => QuareFen.Utils.ApplicationVersion.GetCurrentApplicationVersion().Build.ToString()),
            permile: this.Seed("permile", () => this.permileProvider.Provide(1000), UnknownPermile),
            deviceId: this.RequiredSeed("device id", () => this.deviceIdService.GetDeviceId()),
            osBuildNumber: operatingSystemVersionBuild,
            osRevision: operatingSystemVersionRevision);

        // The recorded start date, or now when none was recorded.
        setupVariables.AddStartDate(
            this.Seed("start date", () => this.registries.GetStartDateOrNow(), string.Empty));

        // The four-letter code of the interface language.
        setupVariables.AddLanguage(
            this.Seed("language", () => this.languageProvider.Code, string.Empty));

        // The partner is only added when one is present.
        var partner = (string?)null;
        if (this.Seed("partner", () => this.partnerProvider.TryProvide(out partner), false))
        {
            setupVariables.AddPartner(partner!);
        }

        // The recorded referrer, empty when none was recorded.
        setupVariables.AddReferrer(
            this.Seed(
                "referrer",
                () => this.installDataRegistries.TryReadReferrer(out var referrer) ? referrer : string.Empty,
                string.Empty));

        // The recorded country code, empty when none was recorded.
        setupVariables.AddCountryCode(
            this.Seed(
                "country code",
                () => this.installDataRegistries.TryGetCountryCode(out var countryCode) ? countryCode : string.Empty,
                string.Empty));

        // Whether the update channel is a beta channel; not beta when the channel cannot be read.
        setupVariables.AddIsBetaUser(
            this.Seed("is beta user", () => this.installDataRegistries.GetUpdateChannel().IsBetaChannel(), false));

        // Whether the install is single-module.
        setupVariables.AddIsSingleModule(
            this.Seed("single module landing page", () => this.singleAppChecker.IsSingleApp(), false));

        return setupVariables;
    }

    /// <summary>
    /// Reads the build and the revision of the running operating system.
    /// </summary>
    private static (int Build, int Revision) ReadOperatingSystemVersion()
    {
        var provider = new OperatingSystemVersionProvider();
        return (provider.Build, provider.Revision);
    }

    /// <summary>
    /// Reads a seed whose source must not answer null: a null answer is treated as a failure, so an empty
    /// string stands in after a log and a report.
    /// </summary>
    private string RequiredSeed(string seed, Func<string?> source)
        => this.Seed(
            seed,
            () => source() ?? throw new InvalidOperationException(
                $"The {seed} source answered null."),
            string.Empty);

    /// <summary>
    /// Reads a seed from its source. When the source throws, the failure is logged, reported to telemetry
    /// in the background, and the stand-in is returned.
    /// </summary>
    private T Seed<T>(string seed, Func<T> source, T standIn)
    {
        try
        {
            // Every exception is caught here, so one broken producer costs only its own variable
            // and never the whole proxy.
            return source();
        }
        catch (Exception exception)
        {
            var message = $"The Tag Manager seed '{seed}' could not be read; '{standIn}' stands in for its source's answer.";
            this.logger.LogError(message, exception);
            // The report runs on a background task so a slow or failing telemetry send never
            // delays or breaks building the variables; Forget hands any fault of that task to the
            // logger.
            Task.Run(() => this.telemetry.SendException(message, exception)).Forget(this.logger);
            return standIn;
        }
    }
}
