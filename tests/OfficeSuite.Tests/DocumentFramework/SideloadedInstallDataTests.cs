using CommonServiceLocator;
using Microsoft.Win32;
using OfficeSuite.Tests.BrivoVia;
using QuareFen.Configuration.Installer;
using QuareFen.Core;
using QuareFen.Platform;
using QuareFen.Windows;
using QuareFen.Windows.Registries;
using Unity;
using Xunit;

namespace OfficeSuite.Tests.DocumentFramework
{
    /// <summary>
    /// A sideloaded install's data, as the word processor's registrations (its DependencyConfig) give it: kept under
    /// the sideloaded root key, in the install data that its installer wrote.
    /// </summary>
    [Collection(nameof(AccountServiceInstanceTests))]
    public class SideloadedInstallDataTests
    {
        private const string ProductKey = @"Software\QuarefenSideLoading\DraraTor";
        private const string InstallDataKey = ProductKey + @"\InstallationData";

        [Fact]
        public void TheWordProcessorsRegistrationsReadTheInstallersDataAndMoveAnOldUpdateChannelIntoIt()
        {
            using (new TempDataHome("sideloaded-"))
            {
                DeploymentTypeDetector.RegisterDetectAction(() => DeploymentType.SideLoading);
                try
                {
                    RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, InstallDataKey, "ga4_drarator_primary", "sideloaded-nick");
                    WordApp.DIConfig.DependencyConfig.Setup();
                    var locator = ServiceLocator.Current;
                    // Windows' package query (kernel32) is not there under Mono: the install answers as the detector does.
                    locator.GetInstance<IUnityContainer>().RegisterInstance<IDeploymentContext>(new DetectedInstall());

                    var registries = locator.GetInstance<IInstallDataRegistries>();
                    Assert.IsType<SideLoadingInstallDataRegistries>(registries);
                    Assert.Equal("sideloaded-nick", registries.GetProductPrimaryNickName());
                    Assert.Equal(UpdateChannel.Release, registries.GetUpdateChannel());

                    RegistryStore.TryWriteRegistry(RegistryHive.CurrentUser, ProductKey, "UpdateChannel", (int)UpdateChannel.Beta);
                    Assert.Equal(UpdateChannel.Beta, locator.GetInstance<IInstallDataRegistries>().GetUpdateChannel());
                    Assert.True(RegistryStore.TryReadRegistry(RegistryHive.CurrentUser, InstallDataKey, "UpdateChannel", out int moved));
                    Assert.Equal((int)UpdateChannel.Beta, moved);
                }
                finally
                {
                    DeploymentTypeDetector.RegisterDetectAction(() => DeploymentType.Desktop);
                    Registry.CurrentUser.DeleteSubKeyTree(ProductKey, false);
                }
            }
        }

        private sealed class DetectedInstall : IDeploymentContext
        {
            public DeploymentType DeploymentType => DeploymentTypeDetector.DeploymentType;
        }
    }
}
