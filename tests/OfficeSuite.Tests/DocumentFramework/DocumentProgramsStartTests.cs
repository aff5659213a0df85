using CommonServiceLocator;
using MiraLor;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Platform;
using QuareFen.Windows;
using QuareFen.Windows.Diagnostics;
using Xunit;

namespace OfficeSuite.Tests.DocumentFramework
{
    /// <summary>
    /// The document programs' common registration (104's RegisterCommonDependencies, which the word processor's,
    /// spreadsheet's and presentations' DependencyConfig make): OfficeDocumentApplication's start looks the
    /// program's string tables up through the service locator to choose the UI language.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class DocumentProgramsStartTests
    {
        [Fact]
        public void CommonRegistration_GivesTheStringTablesThatTheStartChoosesTheLanguageWith()
        {
            using (new TempDataHome("documents-"))
            {
                ((IServiceScope)ServiceScope.CreateApplicationScope())
                    .Services
                    .RegisterCommonDependencies(ProcessType.Documents);

                var resources = ServiceLocator.Current.GetInstance<IAppResourcesProvider>();
                Assert.Same(resources, ServiceLocator.Current.GetInstance<IAppResourcesProvider>());
            }
        }
    }
}
