/*
 * Forwards file-open progress to the dock host as a phase and a value/total pair, posting each
 * report through the given Dispatcher. Download percentages arrive through Report and are sent
 * against a total of 100 in the Downloading phase. Finishing the download or the open file sends
 * Complete with 0/0. The two progress properties return this same instance, so every caller shares
 * one record of what was last sent.
 */
using System;
using System.Windows.Threading;
using QuareFen.Docking.Shared;
using MiraLor.ViewModels;

namespace MiraLor
{
    // Route file-load phase/progress reports back to the WXE dock host.
    internal sealed class HostReportedOpenFileProgress
        : IOpenFileProgress, IDownloadProgress, IProgress<int>, IInitialCollaborationSyncProgress
    {
        private const int NoScale = 0;
        private const int DownloadTotal = 100;

        private readonly Dispatcher dispatcher;
        private TabLoadPhase? lastPhase;
        /// <summary>
        /// Every total sent is 0 or 100, so starting both fields at -1 lets the first pair through.
        /// </summary>
        private int lastValue = -1;
        private int lastTotal = -1;

        public HostReportedOpenFileProgress(Dispatcher dispatcher) =>
            this.dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));

        public IDownloadProgress DownloadProgress => this;

        public IInitialCollaborationSyncProgress InitialCollaborationSyncProgress => this;

        public void Report(int value)
        {
            ReportPhase(TabLoadPhase.Downloading);
            ReportToHost(value, DownloadTotal);
        }

        /// <summary>
        /// Leaves the phase unchanged and only resets the numbers to 0/0.
        /// </summary>
        public void BeginInitialSync()
        {
            ReportToHost(NoScale, NoScale);
        }

        public void CompleteInitialSync()
        {
        }

        public void CompleteDownload(bool hasCollaborationChangesPending)
        {
            ReportPhase(TabLoadPhase.Complete);
            ReportToHost(NoScale, NoScale);
        }

        public void CompleteOpenFile()
        {
            ReportPhase(TabLoadPhase.Complete);
            ReportToHost(NoScale, NoScale);
        }

        private void ReportPhase(TabLoadPhase phase)
        {
            // For example, Report(40) then Report(55) sends Downloading once, but both values.
            if (lastPhase == phase) return;
            lastPhase = phase;
            OnDispatcher(() => DockGuestRegistration.ReportLoadPhase(phase));
        }

        private void ReportToHost(int value, int total)
        {
            if (value == lastValue && total == lastTotal) return;
            lastValue = value;
            lastTotal = total;
            OnDispatcher(() => DockGuestRegistration.ReportLoadProgress(value, total));
        }

        /// <summary>
        /// BeginInvoke queues the report without waiting, so callers on other threads are not
        /// blocked.
        /// </summary>
        private void OnDispatcher(Action report) =>
            dispatcher.BeginInvoke(report);
    }
}
