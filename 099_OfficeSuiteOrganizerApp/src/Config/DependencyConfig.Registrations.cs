using OfficeSuite.DependencyInjection.Registrations;

namespace OfficeSuite.Organizer.App.Config
{
	public static partial class DependencyConfig
	{
		/// <summary>
		/// The Organizer's composition root: the application scope gets the registrations of every part through
		/// 099's RegistrationExtensions before CreateServiceProvider builds the container from it.
		/// </summary>
		private static void AddRegistrations(ApplicationServiceScope serviceScope)
		{
			serviceScope.AddOrganizerAppApplicationServices();
		}
	}
}
