using QuareFen.Configuration.LocalStorageSettings;
using OfficeSuite;
using OfficeSuite.DependencyInjection;

namespace MiraLor
{
    /// <summary>
    /// Registers the recent files store that each program's DependencyConfig asks for, in the form of the suite's other
    /// local stores (RegisterOfficeSuiteDependencies): one store a process, on the suite's file, disposed when the
    /// application shuts down.
    /// </summary>
    public static class RecentFilesRegistrationExtensions
    {
        public static IServiceCollection RegisterRecentFilesRepository(this IServiceCollection services)
        {
            services.AddSingleton<IRecentFilesRepository>(provider => provider.GetServiceAndRegisterDisposableOnApplicationShutDown<RecentFilesRepository>(
                ConstructorParameterOverride.With("fileName", PathConstants.RecentFilesFileName)));
            return services;
        }
    }
}
