using OfficeSuite.DependencyInjection;

namespace QuareFen.Diagnostics
{
    public static class RegistrationExtensions
    {
        /// <summary>
        /// The logger of the startup checkpoints, which the document application asks for once its window is shown.
        /// </summary>
        public static IServiceCollection RegisterQuarefenDiagnosticsDependencies(this IServiceCollection services)
        {
            services.AddSingleton<IPerformanceLogger, PerformanceLogger>();
            return services;
        }
    }
}
