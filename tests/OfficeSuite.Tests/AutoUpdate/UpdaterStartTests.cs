using System.Collections.Generic;
using CommonServiceLocator;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;
using OfficeSuite.Tests.DocumentFramework;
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
                Assert.Contains("10.2", string.Format("NewUpdateAvailable".Localize(), "10.2"));
                Assert.NotEqual("AppUpToDAte", "AppUpToDAte".Localize());
            }
            finally
            {
                LocalizersRegistry.ActiveLocalizer = null;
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
