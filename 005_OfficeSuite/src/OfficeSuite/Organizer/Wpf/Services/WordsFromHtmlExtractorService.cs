/*
 * Runs the external indexer executable named by globalSettings as a supervised child process while
 * the worker is active. Activation starts it. Its Exited event is marshalled to the dispatcher,
 * which restarts the process up to maxWorkerProcessRestarts times per activation. Deactivation
 * first unhooks the exit handler, then signals the child through a per-user cross-process event,
 * waits up to 300 ms for it to exit, and kills it if it is still running. Both activation and
 * deactivation verify that they run on the dispatcher thread.
 */
using System;
using System.Diagnostics;
using QuareFen.Diagnostics;
using QuareFen.Ipc;
using QuareFen.Windows.Threading;
using OfficeSuite.Framework;
using OfficeSuite.Framework.ProcessManagment;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.Services.Workers;

namespace OfficeSuite.Organizer.Wpf.Services
{
    public class WordsFromHtmlExtractorService : BaseWorkerService
    {
        /// <summary>
        /// Passed to the child as its only command-line argument. The same name is used to derive
        /// the pipe name for the shutdown signal.
        /// </summary>
        private const string signalingServiceHostName = "OSM_IndexingServiceShutdown";
        
        /// <summary>
        /// With a limit of 100, the 101st unexpected exit within one activation takes the counter
        /// to 101 and leaves the process stopped.
        /// </summary>
        private int maxWorkerProcessRestarts = 100;
        private int numberOfWorkerProcessRestarts = 0;
        
        private Process workerProcess;

        private readonly ILogger logger;
        private readonly IChildProcessManager childProcessManager;
        private readonly IGlobalSettings globalSettings;
        private readonly IDispatcher dispatcher;
        private readonly IProcessRegistry processRegistry;

        public WordsFromHtmlExtractorService(
            ILogger logger, 
            IChildProcessManager childProcessManager,
            IGlobalSettings globalSettings,
            IDispatcher dispatcher,
            IProcessRegistry processRegistry)
        {
            this.logger = logger;
            this.childProcessManager = childProcessManager;
            this.globalSettings = globalSettings;
            this.dispatcher = dispatcher;
            this.processRegistry = processRegistry;
        }

        private void StartNewWorkerProcess()
        {
            logger.LogInfo($"{nameof(WordsFromHtmlExtractorService)} starting new worker process. Number of restarts {numberOfWorkerProcessRestarts}");

            var startInfo = new ProcessStartInfo
            {
                UseShellExecute = false,
                FileName = globalSettings.MailIndexerServiceProcessName,
                Arguments = signalingServiceHostName
            };

            workerProcess = new Process
            {
                EnableRaisingEvents = true,
                StartInfo = startInfo
            };

            // Subscribed before Start so that an exit right after launch is still seen.
            // EnableRaisingEvents is needed for Exited to fire.
            workerProcess.Exited += Process_Exited;

            workerProcess.Start();

            /* If the initialization is slowing down the system in case there is a
             * large mailbox this thread could be put to sleep and the OS can schedule
             * another thread in its' place.*/
            workerProcess.PriorityClass = ProcessPriorityClass.BelowNormal;

            try
            {
                // A failed registration is only logged. The process keeps running and this service
                // still tracks it.
                childProcessManager.AddProcess(workerProcess);
            }
            catch (Exception ex)
            {
                logger.LogError(ex.Message);
            }
        }

        protected override void ActivateInternal()
        {
            dispatcher.VerifyAccess();

            logger.LogInfo($"{nameof(WordsFromHtmlExtractorService)} Activate");

            StartNewWorkerProcess();
        }

        /// <summary>
        /// Process.Exited is raised off the UI thread when no synchronizing object is set. For that
        /// reason the state check and any restart are posted to the dispatcher.
        /// </summary>
        private void Process_Exited(object sender, EventArgs e)
        {
            var senderProcess = sender as Process;

            logger.LogInfo($"{nameof(WordsFromHtmlExtractorService)} process exited");

            dispatcher.InvokeAsync(() =>
            {
                // Unsubscribes the process that actually raised the event, which is not
                // necessarily the one held in workerProcess.
                senderProcess.Exited -= Process_Exited;
                workerProcess?.Refresh();

                // IsActive and the null check skip a restart once deactivation has cleaned up.
                // HasExited after Refresh confirms that the current process is really gone.
                if (IsActive && workerProcess != null && workerProcess.HasExited)
                {
                    numberOfWorkerProcessRestarts++;

                    if (numberOfWorkerProcessRestarts <= maxWorkerProcessRestarts)
                    {
                        workerProcess?.Dispose();
                        workerProcess = null;

                        StartNewWorkerProcess(); //Restart the process
                    }
                }

            });
        }

        /// <summary>
        /// Any failure to open or trigger the cross-process event is ignored. DeactivateInternal
        /// falls back to killing the process after its wait.
        /// </summary>
        private void SendProcessShutdownSignal()
        {
            try
            {
                var pipeName = new UserPipeNameProvider()
                    .GetUserPipeName(signalingServiceHostName);

                using (var enEvtHandler = new CrossProcessEventHandler(pipeName, processRegistry))
                {
                    enEvtHandler.Trigger();
                }
            }
            catch (Exception)
            {
            }
        }

        protected override void DeactivateInternal()
        {
            dispatcher.VerifyAccess();
            // Resetting the counter here gives each new activation a fresh set of restarts.
            numberOfWorkerProcessRestarts = 0;

            logger.LogInfo($"{nameof(WordsFromHtmlExtractorService)} Deactivate");

            if (workerProcess != null)
            {
                try
                {
                    // Detached first, so that the deliberate shutdown below is not mistaken for a
                    // crash and restarted.
                    workerProcess.Exited -= Process_Exited;

                    using (new PerformanceMonitor(logger, "Indexer process wait time", 100))
                    {
                        SendProcessShutdownSignal();

                        // 1 - Verify if the process signaled the shutdown before it's TTL
                        // 2 - Avoid keeping the classes alive because of an hanging mail
                        var stopTime = DateTime.UtcNow;
                        // Sets a deadline 300 ms from now. The loop calls Refresh to drop cached
                        // process data before each HasExited check.
                        stopTime = stopTime.AddMilliseconds(300);

                        while (DateTime.UtcNow < stopTime)
                        {
                            workerProcess.Refresh();

                            if (workerProcess.HasExited)
                            {
                                break;
                            }
                        }
                    }

                    workerProcess.Refresh();

                    // Terminates a process that ignored the signal or did not exit within the
                    // window.
                    if (!workerProcess.HasExited)
                    {
                        // now kill it
                        workerProcess.Kill();
                    }
                }
                catch (Exception ex)
                {
                    logger.LogError(ex);

                    // Kill it to avoid a double copy memory usage
                    if (!workerProcess.HasExited)
                        workerProcess.Kill();
                }
                finally
                {
                    // Cleared on every path, so a late Process_Exited callback finds null and does
                    // not restart anything.
                    workerProcess?.Dispose();
                    workerProcess = null;
                }
            }
        }
    }
}
