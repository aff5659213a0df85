using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CommonServiceLocator;
using MiraLor;
using MiraLor.AutoUpdate;
using MiraLor.BrivoVia.AppInfo;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Partners;
using MiraLor.TagManager.Providers.AppLinks;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using MiraLor.Utils.ProductName;
using OfficeSuite.Localization;
using OfficeSuite.Settings;
using OfficeSuite.Tests.DocumentFramework;
using OfficeSuite.Tests.Helpers;
using QuareFen.Configuration.Installer;
using Unity;
using Xunit;

namespace OfficeSuite.Tests.AutoUpdate
{
    [Collection(nameof(ServiceLocator))]
    public class UpdaterStartTests
    {
        // The updater's start sets its localizer over its string tables: the update toast's texts are words, with the
        // version formatted in.
        [Fact]
        public void TheUpdatersTextsResolveThroughItsStartsLocalizer()
        {
            global::AutoUpdate.DIConfig.DependencyConfig.Setup();
            try
            {
                Assert.Equal("Install", "InstallButton".Localize());
                Assert.Equal("Skip", "SkipButton".Localize());
                Assert.Equal("Dismiss", "DismissToastButton".Localize());
                Assert.Contains("10.2", string.Format("NewUpdateAvailable".Localize(), "10.2"));
                Assert.NotEqual("AppUpToDAte", "AppUpToDAte".Localize());
            }
            finally
            {
                LocalizersRegistry.ActiveLocalizer = null;
            }
        }

        // The updater's start builds its feed's address from UpdatesFeedUrl in its own App.config (the program's built
        // configuration, in a domain of its own), on this machine, and its update service asks that feed at once.
        [Fact]
        public void TheStartReadsTheFeedAddressFromItsConfigAndAsksTheFeed()
        {
            string config = Path.Combine(AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "OfficeSuite.Tests"),
                Path.Combine("build", "apps", "AutoUpdate")), "OfficeSuiteAutoUpdate.exe.config");
            AppDomain domain = AppDomain.CreateDomain("updater", null,
                new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            // The domain stays loaded: Mono's AppDomain.Unload crashed the test process here.
            var start = (UpdaterStart)domain.CreateInstanceAndUnwrap(typeof(UpdaterStart).Assembly.FullName, typeof(UpdaterStart).FullName);
            var (url, request) = start.AskTheFeed();

            Assert.StartsWith("http://127.0.0.1:8650/updates/", url);
            Assert.StartsWith("GET " + new Uri(url).PathAndQuery, request);
        }

        /// <summary>
        /// The start's lines that give the feed's address and start the update service (its App is WPF's).
        /// </summary>
        public sealed class UpdaterStart : MarshalByRefObject
        {
            public (string Url, string Request) AskTheFeed()
            {
                using var home = new TempDataHome("officesuite-updater-");
                global::AutoUpdate.DIConfig.DependencyConfig.Setup();
                IServiceLocator locator = ServiceLocator.Current;
                var installDataRegistries = locator.GetInstance<IInstallDataRegistries>();
                var builder = new DraraTorUrlBuilder(new PartnerRegistryProvider(installDataRegistries), locator.GetInstance<IProductNameProvider>(),
                    locator.GetInstance<IAppLinksConfigProvider>(), installDataRegistries, new EldaNixIdentity("OfficeSuite"));
                string url = builder.BuildUpdatesFeedUrl(locator.GetInstance<IAppInfo>().AppId, new BinaryPlatform().GetPlatform(),
                    MiraLor.BrivoVia.BrivoVia.Instance.ApplicationMode.OneOffEdition, new OperatingSystemVersionProvider().CurrentBuild,
                    locator.GetInstance<IUpdateChannelStore>().GetUpdateChannel());

                using var feed = new LocalHttpServer(request => (200, "<rss version=\"2.0\"><channel /></rss>"), "application/rss+xml",
                    new Uri(url).GetLeftPart(UriPartial.Authority) + "/");
                var service = new global::AutoUpdate.AutoUpdateService(url, locator.GetInstance<ISharedSettingsRepository>());
                var checkedAt = new ManualResetEventSlim();
                service.CheckForUpdateExecuted += (sender, e) => checkedAt.Set();
                Assert.True(service.StartService());
                try
                {
                    Assert.True(checkedAt.Wait(10000));
                    return (url, feed.Requests.Single());
                }
                finally
                {
                    service.StopService();
                    ServiceLocator.SetLocatorProvider(null);
                }
            }
        }

        private sealed class Tracker : IAnalyticsTracker
        {
            public readonly List<string> Events = new List<string>();
            public void TrackEvent(string name) => Events.Add(name);
            public void TrackEvent(string name, Dictionary<string, object> parameters) => Events.Add(name);
        }

        // The PDF programs' file menus build their analytics without arguments: the events reach the tracker that the
        // program's registrations give (here in place of the navigation-aware client, which needs WPF's dispatcher).
        [Fact]
        public void AnEventTrackedThroughTheParameterlessAnalyticsReachesTheRegisteredTracker()
        {
            var locator = DocumentProgramsStartTests.Setup("PDF");
            var tracker = new Tracker();
            locator.GetInstance<IUnityContainer>().RegisterInstance<IAnalyticsTracker>(tracker);

            new MSGA4AnalyticsImpl().TrackUpdateFound(true, false, "10.2.0.0", null);

            Assert.Equal(new[] { SystemEvents.update_found }, tracker.Events);
        }
    }
}
