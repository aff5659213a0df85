/*
 * Registers the common library services for the Collaboration process type in a new application
 * scope; App.OnStartup calls Setup before StartTheProxy resolves settings through ServiceLocator.
 */
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.DependencyInjection;

using QuareFen.Windows.Diagnostics;
using static MiraLor.DIRegistrationExtensions;

namespace OfficeSuite.Collaboration.DIConfig
{
    internal static class DependencyConfig
    {
        public static void Setup()
        {
            ((IServiceScope)ServiceScope.CreateApplicationScope())
                .Services
                .RegisterCommonLibraryDependencies(ProcessType.Collaboration);
        }
    }
}
