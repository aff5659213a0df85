/*
 * Reports which process types from a fixed critical set appear among the registry's current
 * processes. GetRunning walks every registered process and keeps each one whose type is both
 * defined in ProcessType and in the set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Diagnostics;
using QuareFen.Windows.Diagnostics;

namespace QuareFen.Packages
{
    internal class CriticalProcesses : ICriticalProcesses
    {
        private readonly IProcessRegistry processRegistry;

        private static readonly HashSet<ProcessType> criticalProcesses = new()
        {
            ProcessType.CWConnect,
            ProcessType.CWProcessManager,
            ProcessType.Producer,
            ProcessType.CWNotifications,
            ProcessType.WPSAppSupervisor,
            ProcessType.WPSOfficeHost,
            ProcessType.CefSharp_SubProcess,
            ProcessType.EasySetup
        };

        public CriticalProcesses(IProcessRegistry processRegistry)
        {
            this.processRegistry = processRegistry;
        }

        public IEnumerable<ProcessType> GetRunning()
        {
            List<ProcessType> processesRunning = new List<ProcessType>();
            foreach (var process in processRegistry.GetProcesses())
            {
                // IsDefined skips values outside ProcessType before the cast. Each matching
                // process adds one entry, so a type with two running processes appears twice.
                if (Enum.IsDefined(typeof(ProcessType), process.Type) && criticalProcesses.Contains((ProcessType)process.Type))
                {
                    processesRunning.Add((ProcessType)process.Type);
                }
            }

            return processesRunning;
        }
    }
}
