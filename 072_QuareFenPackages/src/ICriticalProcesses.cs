/*
 * Contract for listing the process types that are currently running.
 */
using System.Collections.Generic;
using QuareFen.Windows.Diagnostics;

namespace QuareFen.Packages
{
    public interface ICriticalProcesses
    {
        IEnumerable<ProcessType> GetRunning();
    }
}
