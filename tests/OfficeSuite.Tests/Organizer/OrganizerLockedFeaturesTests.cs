using System.IO;
using MiraLor;
using MiraLor.LockedFeatures;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.Registrations;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Organizer.App.Commands;
using QuareFen.Windows.Diagnostics;
using Xunit;

namespace OfficeSuite.Tests.Organizer
{
    /// <summary>
    /// The Organizer's premium features as 099's AddPlatformSpecificDependencies registers them on a desktop install: the
    /// settings, the common and desktop registrations (the locker over the application mode), 099's OrganizerLockedFeatures
    /// and OrganizerRelatedFeatures. The test joins these as it does: the rest of 099's AddOrganizerAppApplicationServices
    /// names WPF types, which Mono lacks.
    /// </summary>
    [Collection("ServiceLocator")]
    public class OrganizerLockedFeaturesTests
    {
        /// <summary>
        /// The main layout's Translate (073's MailDetailsViewModel), the file menu's Import (099's StartImportWizardAction)
        /// and opening a vCard (073's MailBaseViewModel) ask EldaNix.FeatureIsLocked, whose dialog service shows the
        /// locked-feature dialog for a feature that the list holds and the locker locks: so a free user meets it.
        /// </summary>
        [Fact]
        public void AFreeUsersTranslateImportAndOpenVCardMeetTheLock()
        {
            using (var home = new TempDataHome("organizer-locks-"))
            {
                var scope = ServiceScope.CreateApplicationScope();
                scope.Services.RegisterApplicationSettingsDependencies(Path.Combine(home.Folder, "mail-settings.dat"));
                scope.Services.RegisterCommonDependencies(ProcessType.Mail, ApplicationID.Mail.ToString());
                scope.Services.RegisterCommonDesktopAndSideLoadingDependencies();
                scope.Services.RegisterCommonDesktopDependencies();
                scope.Services.AddTransient<IRelatedFeatures, OrganizerRelatedFeatures>().AddTransient<ILockedFeatures, OrganizerLockedFeatures>();
                using var container = scope.BuildContainer();
                var features = container.ServiceProvider.GetService<ILockedFeatures>();
                var locker = container.ServiceProvider.GetService<IFeatureLocker>();

                foreach (string featureId in new[] { "Translate", "Import", "Open vCard" })
                {
                    Assert.True(features.TryGetFeature(featureId, out _), featureId);
                    Assert.True(locker.ShouldLock(featureId), featureId);
                }
            }
        }
    }
}
