/*
 * Lists the ProcessType values of the critical processes that are currently running.
 */
using System.Collections.Generic;
using QuareFen.Windows.Diagnostics;

namespace QuareFen.Windows.Packages;

public interface ICriticalProcesses
{
    IEnumerable<ProcessType> GetRunning();
}
