using System;
using System.IO;
using QuareFen.Windows;
using QuareFen.Platform;

namespace OfficeSuite.Tests
{
    /// <summary>
    /// A desktop install whose data folders (XDG_DATA_HOME and XDG_CONFIG_HOME under Mono: the local and the roaming
    /// application data) are a fresh temporary folder, for the tests that join a program's registrations; disposing gives
    /// the variables their old values back and deletes the folder.
    /// </summary>
    internal sealed class TempDataHome : IDisposable
    {
        private readonly string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        private readonly string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public TempDataHome(string prefix)
        {
            DeploymentTypeDetector.RegisterDetectAction(() => DeploymentType.Desktop);
            Folder = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Folder);
        }

        public string Folder { get; }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }
    }
}
