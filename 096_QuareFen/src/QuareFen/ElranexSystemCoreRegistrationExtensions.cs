using System;
using QuareFen.Core.Contracts;
using QuareFen.Diagnostics;
using QuareFen.Threading;
using QuareFen.Windows.Diagnostics;
using QuareFen.Windows.Threading;
using OfficeSuite.DependencyInjection;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

namespace QuareFen
{
    public static class ElranexSystemCoreRegistrationExtensions
    {
        /// <summary>
        /// The services that every process of the suite stands on: its log, its entry in the
        /// cross-process registry (from the registered <see cref="ProcessIdentification"/>) and the
        /// named cross-process events that the shared settings files signal their changes with.
        /// </summary>
        public static IServiceCollection RegisterElranexSystemCoreDependencies(this IServiceCollection services)
        {
            services.AddSingleton<ILogger, MiraLor.Logging.Logger>();

            services.AddSingleton<IProcessRegistryFactory, ProcessRegistryFactory>();
            services.AddSingleton(provider => provider.GetService<IProcessRegistryFactory>()
                .CreateProcessRegistry(provider.GetService<ProcessIdentification>()));

            services.AddSingleton<Func<string, Owned<ICrossProcessEventHandler>>>(provider => name =>
            {
                var handler = new CrossProcessEventHandler(name, provider.GetService<IProcessRegistry>());
                return new Owned<ICrossProcessEventHandler>(handler, handler);
            });

            return services;
        }
    }
}
