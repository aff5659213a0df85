/*
 * Adds this library's Windows services to the container, each as a singleton shared for the
 * container's lifetime.
 */
using OfficeSuite.DependencyInjection;
using QuareFen.Windows.Threading;

namespace QuareFen.Windows;

public static class RegistrationExtensions
{
	public static IServiceCollection RegisterElranexSystemWindowsDependencies(this IServiceCollection services)
	{
		services.AddSingleton<IDeploymentContext, DeploymentContext>();
		services.AddSingleton<IApplicationRecoveryAndRestart, ApplicationRecoveryAndRestart>();
		services.AddSingleton<ICrossProcessDataBroadcasterFactory, CrossProcessDataBroadcasterFactory>();

		services.AddSingleton<IIdleTimeProvider, SystemIdleTimeProvider>();
		// Returns the same collection so registrations can be chained.
		return services;
	}
}
