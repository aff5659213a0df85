/*
 * Creates an application service scope, adds the app's registrations to it through
 * AddRegistrations, and returns the container built from that scope.
 */
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.Registrations;
using OfficeSuite.DependencyInjection.UnityAdapter;

namespace OfficeSuite.Organizer.App.Config
{
	public static partial class DependencyConfig
	{
		public static IRegistrationContainer CreateServiceProvider()
		{
			ApplicationServiceScope serviceScope = ServiceScope.CreateApplicationScope();
			AddRegistrations(serviceScope);
			return serviceScope.BuildContainer();
		}
	}
}
