/*
 * Registers one cross-process broadcaster as a singleton and exposes it under both its broadcaster
 * and receiver interfaces, so sending and receiving share a single object.
 */
namespace OfficeSuite.Windows
{
    using QuareFen.Core.Contracts.Interfaces;
    using QuareFen.Windows.Threading;
    using OfficeSuite.DependencyInjection;

    public static class RegistrationExtensions
    {
        public static IServiceCollection RegisterCrossProcessDataBroadcasterDependencies(this IServiceCollection services)
        {
            // The broadcaster is named after its own class and takes its logger and process
            // registry from the container.
            services.AddSingleton(
                provider => new CrossProcessDataBroadcaster(
                    nameof(CrossProcessDataBroadcaster),
                    provider.GetService<ILogger>(),
                    provider.GetService<IProcessRegistry>()));

            // Both interface registrations forward to the concrete registration rather than
            // constructing again, so they resolve that one singleton.
            services.AddSingleton<ICrossProcessDataBroadcaster>(
                provider => provider.GetService<CrossProcessDataBroadcaster>());

            services.AddSingleton<ICrossProcessDataReceiver>(
                provider => provider.GetService<CrossProcessDataBroadcaster>());

            return services;
        }
    }
}
