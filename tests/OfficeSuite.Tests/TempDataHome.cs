using System;
using System.IO;
using QuareFen.Windows;
using QuareFen.Platform;

namespace OfficeSuite.Tests
{
    /// <summary>
    /// A desktop install whose data folder (XDG_DATA_HOME under Mono) is a fresh temporary folder, for the tests that
    /// join a program's registrations; disposing gives the variable its old value back and deletes the folder.
    /// </summary>
    internal sealed class TempDataHome : IDisposable
    {
        private readonly string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public TempDataHome(string prefix)
        {
            DeploymentTypeDetector.RegisterDetectAction(() => DeploymentType.Desktop);
            Folder = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
        }

        public string Folder { get; }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            if (Directory.Exists(Folder))
            {
                Directory.Delete(Folder, true);
            }
        }
    }
}
