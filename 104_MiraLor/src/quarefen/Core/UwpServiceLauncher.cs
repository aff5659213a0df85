/*
 * Starts a service by launching its URI protocol name, and detects a running instance by looking
 * up a process named after the service executable. RequestLaunch checks for a running process
 * first, while Launch always starts a new one. Both go through LaunchCore.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Core
{
    public class UwpServiceLauncher : IServiceLauncher
    {
        private readonly string serviceRelativeDebugDir;
        private readonly string serviceExeName;
        private readonly string serviceProtocolName;
        private readonly string serviceProcessName;
        private readonly ILogger logger;

        /// <summary>
        /// This overload passes an empty string as the debug directory.
        /// </summary>
        public UwpServiceLauncher(ILogger logger, string serviceExeName, string serviceProtocolName) : this(logger, serviceExeName, serviceProtocolName, string.Empty)
        {
        }

        public UwpServiceLauncher(ILogger logger, string serviceExeName, string serviceProtocolName, string serviceRelativeDebugDir)
        {
            this.logger = logger;
            this.serviceExeName = serviceExeName;
            this.serviceProtocolName = serviceProtocolName;
            // GetProcessesByName expects no extension, so "Svc.exe" becomes "Svc".
            this.serviceProcessName = Path.GetFileNameWithoutExtension(serviceExeName);
            this.serviceRelativeDebugDir = serviceRelativeDebugDir;
        }

        public void RequestLaunch()
        {
            if (!IsAlreadyRunning())
            {
                LaunchCore();
                return;
            }

            logger.LogInfo($"Skip starting {serviceProtocolName} since it is already running.");
        }

        public void Launch()
        {
            LaunchCore();
        }

        public int GetRunningServiceProccessId()
        {
            // Returns the Id of the first matching process, or -1 when none is found. If several
            // match, only one Id is returned.
            return Process.GetProcessesByName(this.serviceProcessName).FirstOrDefault()?.Id ?? -1;
        }

        async public void LaunchCore()
        {
            var protocolLauncher = new MiraLor.Utils.UriProtocols.ProtocolLauncher();

            // The protocol is launched with no arguments. Because the method is async void,
            // callers return once the first incomplete await is reached.
            await protocolLauncher.Launch(serviceProtocolName, new string[0]);
        }

        private bool IsAlreadyRunning()
        {
            // Relies on the -1 value returned when no process is found.
            return GetRunningServiceProccessId() != -1;
        }
    }
}
