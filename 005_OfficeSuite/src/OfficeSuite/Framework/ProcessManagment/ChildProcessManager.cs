using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace OfficeSuite.Framework.ProcessManagment
{
    /// <summary>
    /// Ends the child processes handed to it that still run when this process exits. Written from its caller,
    /// WordsFromHtmlExtractorService; no part held it.
    /// </summary>
    public class ChildProcessManager : IChildProcessManager
    {
        private readonly List<Process> processes = new List<Process>();

        public ChildProcessManager()
        {
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => EndProcesses();
        }

        public void AddProcess(Process process)
        {
            lock (processes)
            {
                // A child that has ended (the service starts a new one then) is forgotten.
                processes.RemoveAll(p => !IsRunning(p));
                processes.Add(process);
            }
        }

        private void EndProcesses()
        {
            lock (processes)
            {
                foreach (var process in processes)
                {
                    try
                    {
                        if (!process.HasExited)
                            process.Kill();
                    }
                    catch (InvalidOperationException)
                    {
                        // It has ended meanwhile, or the service has let it go.
                    }
                }
                processes.Clear();
            }
        }

        /// <summary>
        /// A process that the service has disposed of no longer tells its state: it is not running for this list.
        /// </summary>
        private static bool IsRunning(Process process)
        {
            try
            {
                return !process.HasExited;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }
    }
}
