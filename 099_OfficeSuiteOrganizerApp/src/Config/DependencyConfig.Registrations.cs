using OfficeSuite.DependencyInjection.Registrations;
using OfficeSuite.Calendar.Wpf;
using OfficeSuite.Contacts.Storage;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Wpf;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Import;
using OfficeSuite.DependencyInjection;
using MiraLor.Utils;

namespace OfficeSuite.Organizer.App.Config
{
	public static partial class DependencyConfig
	{
		/// <summary>
		/// The Organizer's composition root: the application scope gets the registrations of every part (the
		/// common, configuration and storage services, the core and mail core, calendar, contacts and meetings), then
		/// the mail views' (073), the mail viewer's (100) and the mail browser's (019), the shell's (066: the application object), the archive import's (058: the import wizard's PST service), the Organizer's presentation services and desktop notifications (005) and 099's, through their RegistrationExtensions, before CreateServiceProvider builds the container from it.
		/// </summary>
		private static void AddRegistrations(ApplicationServiceScope serviceScope)
		{
			serviceScope
				.AddOrganizerCommonApplicationServices()
				.AddOrganizerConfigurationServices()
				.AddOrganizerStorageServices()
				.AddOrganizerCoreApplicationServices()
				.AddMailCoreApplicationServices()
				.AddCalendarCommonApplicationServices()
				.AddCalendarStorageDataServices()
				.AddContactsStorageDataServices()
				.AddTeamsServices();
			serviceScope.Services.AddMailPresentationServices();
			// The mail viewer's request context and scheme handlers (100) and the mail browser's handlers (019), which the
			// viewer and the editors built on HtmlView resolve.
			serviceScope.Services.AddMailViewerServices().AddCefServices();
			serviceScope.Services.AddCalendarPresentationServices();
			OfficeSuite.Contacts.Wpf.RegistrationExtensions.AddContactsPresentationServices(serviceScope.Services);
			serviceScope.AddOrganizerShellApplicationServices();
			serviceScope.Services.AddOrganizerImportServices();
			serviceScope.Services.AddOrganizerPresentationServices()
				.AddDesktopNotifications(provider => provider.GetService<IGlobalSettings>().ApplicationId, Windows10Detector.IsWindows10OrHigher);
			serviceScope.AddOrganizerAppApplicationServices();
		}
	}
}
