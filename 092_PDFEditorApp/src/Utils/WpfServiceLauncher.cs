using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Core
{
    /// <summary>
    /// Starts a helper program installed beside this one (the editor's updater) as a plain process,
    /// the desktop counterpart of UwpServiceLauncher.
    /// </summary>
    public class WpfServiceLauncher : IServiceLauncher
    {
        private readonly string serviceExeName;
        private readonly string serviceProcessName;
        private readonly ILogger logger;

        public WpfServiceLauncher(ILogger logger, string serviceExeName)
        {
            this.logger = logger;
            this.serviceExeName = serviceExeName;
            // Process names are matched without the extension, so "Svc.exe" is looked up as "Svc".
            this.serviceProcessName = Path.GetFileNameWithoutExtension(serviceExeName);
        }

        public void RequestLaunch()
        {
            if (GetRunningServiceProccessId() != -1)
            {
                logger.LogInfo($"Skip starting {serviceExeName} since it is already running.");
                return;
            }

            Launch();
        }

        public void Launch()
        {
            logger.LogInfo($"Starting service {serviceExeName}");
            Process.Start(new ProcessStartInfo
            {
                FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, serviceExeName),
                UseShellExecute = false
            })?.Dispose();
        }

        public int GetRunningServiceProccessId()
        {
            return Process.GetProcessesByName(serviceProcessName).FirstOrDefault()?.Id ?? -1;
        }
    }
}
