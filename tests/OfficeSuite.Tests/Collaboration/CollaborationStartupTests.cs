using System;
using System.IO;
using CommonServiceLocator;
using MiraLor;
using MiraLor.Settings;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Settings;
using QuareFen.Platform;
using QuareFen.Windows;
using QuareFen.Windows.Diagnostics;
using Xunit;

namespace OfficeSuite.Tests.Collaboration
{
    /// <summary>
    /// The collaboration proxy's start (115's DependencyConfig and App): the common registration that
    /// its DependencyConfig makes, then the shared settings that the proxy reads its last port from
    /// and writes the bound one to, through the service locator as App does.
    /// </summary>
    [Collection(nameof(ServiceLocator))]
    public class CollaborationStartupTests
    {
        [Fact]
        public void CommonRegistration_GivesTheSharedSettingsThatTheProxyKeepsItsPortIn()
        {
            using (var dataHome = new TempDataHome("collab-"))
            {
                // The suite's data folder, as an installed machine has it.
                Assert.StartsWith(dataHome.Folder, PathConstants.SharedSettingsFile);
                Directory.CreateDirectory(Path.GetDirectoryName(PathConstants.SharedSettingsFile));
                ((IServiceScope)ServiceScope.CreateApplicationScope())
                    .Services
                    .RegisterCommonLibraryDependencies(ProcessType.Collaboration);
                // The program keeps no hold of the scope once its DependencyConfig has run.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                var settingsRepository = ServiceLocator.Current.GetInstance<ISharedSettingsRepository>();
                Assert.Same(settingsRepository, ServiceLocator.Current.GetInstance<ISharedSettingsRepository>());
                Assert.Equal(0, settingsRepository.Read<ICollaborationSettings>().ProxyPort);

                int port = 28101;
                settingsRepository.ReadWriteAtomic((ICollaborationSettings settings) =>
                {
                    if (port != settings.ProxyPort)
                    {
                        settings.ProxyPort = port;
                    }
                });

                Assert.Equal(28101, settingsRepository.Read<ICollaborationSettings>().ProxyPort);
                ((IDisposable)settingsRepository).Dispose();
            }
        }
    }
}
