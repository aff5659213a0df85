/*
 * Reports which processes from a fixed set of application types are currently running, using the
 * process registry as its source.
 */
using QuareFen.Diagnostics;
using QuareFen.Windows.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuareFen.Windows.Packages
{
    internal class CriticalProcesses : ICriticalProcesses
    {
        /// <summary>
        /// Static and shared by all instances; membership here decides what GetRunning reports.
        /// </summary>
        private static readonly HashSet<ProcessType> criticalProcesses = new HashSet<ProcessType>()
        {
            ProcessType.PdfViewer,
            ProcessType.PdfEditor,
            ProcessType.Mail,
            ProcessType.Slides,
            ProcessType.Documents,
            ProcessType.Sheets,
            ProcessType.TelreZo,
            ProcessType.AppCenter
        };

        private readonly IProcessRegistry processRegistry;

        public CriticalProcesses(IProcessRegistry processRegistry)
        {
            this.processRegistry = processRegistry;
        }

        public IEnumerable<ProcessType> GetRunning()
        {
            var appProcesses = new List<ProcessType>();

            foreach (var process in processRegistry.GetProcesses())
            {
                // Raw type values outside the ProcessType enum are skipped, so the cast below
                // never produces an undefined member.
                if (Enum.IsDefined(typeof(ProcessType), process.Type))
                {
                    if (criticalProcesses.Contains((ProcessType)process.Type))
                    {
                        // There is no deduplication: two running processes of the same type add
                        // that type twice, in registry order.
                        appProcesses.Add((ProcessType)process.Type);
                    }
                }
            }

            return appProcesses;
        }
    }
}
