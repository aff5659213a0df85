using CommonServiceLocator;
using MiraLor;
using MiraLor.Utils.FirstStartUpDataProvider;
using QuareFen.BrivoVia;
using QuareFen.Configuration.Installer;
using QuareFen.Feedback;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Platform;
using QuareFen.Windows;
using QuareFen.Windows.Diagnostics;
using Unity;
using Xunit;

namespace OfficeSuite.Tests.DocumentFramework
{
    /// <summary>
    /// The document programs' registrations. The common one (104's RegisterCommonDependencies, which the word processor's,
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
    

        public static TheoryData<string> DocumentPrograms => new TheoryData<string> { "Sheets", "Documents", "Slides", "PDF", "PDFEditor" };

        /// <summary>
        /// Each document program's own registrations (its DependencyConfig, as its App or Bootstrapper runs it on a
        /// desktop install) give what the start resolves first: the install data under the suite's analytics product,
        /// one account service under both its names, the desktop start-up setup (the updater's launcher, the country
        /// code through the account API), the recovery files on the product's data folder, and the feedback sweeper
        /// and the restart register (Windows' own on an install without a package) that the window view model takes, and
        /// the themes that the main window's preparation initialises.
        /// </summary>
        [Theory]
        [MemberData(nameof(DocumentPrograms))]
        public void EachProgramsRegistrations_GiveWhatItsStartResolves(string program)
        {
            using (new TempDataHome("start-"))
            {
                switch (program)
                {
                    case "Sheets": SpreadsheetApp.DIConfig.DependencyConfig.Setup(); break;
                    case "Documents": WordApp.DIConfig.DependencyConfig.Setup(); break;
                    case "Slides": PowerPoint.DIConfig.DependencyConfig.Setup(); break;
                    case "PDFEditor": PDFEditorApp.DIConfig.DependencyConfig.Setup(); break;
                    default: PDFViewerApp.DIConfig.DependencyConfig.Setup(); break;
                }
                var locator = ServiceLocator.Current;
                // Windows' package query (kernel32) is not there under Mono: the install answers as the detector does.
                locator.GetInstance<IUnityContainer>().RegisterInstance<IDeploymentContext>(new DetectedInstall());

                Assert.Equal(string.Empty, locator.GetInstance<IInstallDataRegistries>().GetProductPrimaryNickName());
                Assert.Same(locator.GetInstance<IBrivoViaService>(), locator.GetInstance<BrivoViaService>());
                Assert.IsType<DesktopStartupSetup>(locator.GetInstance<IStartupSetup>());
                Assert.False(locator.GetInstance<IRecoveryFilesManager>().HasFilesForRecovery());
                Assert.NotNull(locator.GetInstance<FeedbackFileSweeper>());
                Assert.IsType<MiraLor.ApplicationRestart.ApplicationRestartRegister>(locator.GetInstance<global::QuareFen.Windows.ApplicationRestart.IApplicationRestartRegister>());
                // The themes that the window's preparation initialises (RenriNia.InitializeResources); the resources are
                // WPF dictionaries (no PresentationFramework under Mono): their registration is what is checked.
                Assert.True(locator.GetInstance<IUnityContainer>().IsRegistered<global::QuareFen.Wpf.Themes.IApplicationResources>());
                Assert.True(locator.GetInstance<global::QuareFen.Wpf.Themes.IThemesSettings>().MultipleThemesSupportEnabled);
            }
        }

        private sealed class DetectedInstall : IDeploymentContext
        {
            public DeploymentType DeploymentType => DeploymentTypeDetector.DeploymentType;
        }
    }
}
