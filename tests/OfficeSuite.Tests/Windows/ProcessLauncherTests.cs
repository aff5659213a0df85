using System;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.Tests.QuareFen;
using QuareFen.Windows;
using QuareFen.Windows.Diagnostics;
using QuareFen.Diagnostics;
using QuareFen.Windows.Threading;
using Xunit;

namespace OfficeSuite.Tests.Windows
{
    /// <summary>
    /// 096's ProcessLauncher, through which a packaged program starts the service host that updates the
    /// package: a type that the process registry lists as running is not started again; one that is not
    /// running is started through the package, which an unpackaged process has none of: reported as not
    /// started, and logged.
    /// </summary>
    public class ProcessLauncherTests
    {
        [Fact]
        public async Task ARunningServiceHostIsNotStartedAgain_AMissingOneIsStartedThroughThePackage()
        {
            string family = "process-launcher-test-" + Guid.NewGuid().ToString("N");
            var logger = new RecordingLogger();
            using var program = new ProcessRegistry(family, (int)ProcessType.Sheets, 4);
            var launcher = new ProcessLauncher(logger, program);

            using (new ProcessRegistry(family, (int)ProcessType.ManagementService, 4))
            {
                Assert.True(launcher.IsProcessTypeRunning(ProcessType.ManagementService));
                Assert.True(await launcher.LaunchIfNotAlreadyRunningAsync(ProcessType.ManagementService));
                Assert.Empty(logger.Entries);
            }

            Assert.False(launcher.IsProcessTypeRunning(ProcessType.ManagementService));
            Assert.False(await launcher.LaunchIfNotAlreadyRunningAsync(ProcessType.ManagementService));
            Assert.NotEmpty(logger.Entries);
        }
    }
}
