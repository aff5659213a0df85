/*
 * Mirrors a WPF window's view model into DockGuestRegistration by reporting the restart command
 * line, title, cloud-file flag and modified flag whenever they change. StartReportingChanges
 * subscribes to the window's DataContextChanged event and to the current view model's
 * PropertyChanged event. Both events lead to per-value ReportXIfChanged methods, which compare
 * against cached last values and report only differences. Changes raised off the UI thread are
 * re-posted to the window's dispatcher.
 */
using System;
using System.ComponentModel;
using System.Windows;
using QuareFen.Docking.Shared;
using MiraLor.ViewModels;

namespace MiraLor
{
    /// <summary>
    /// Office implementation of <see cref="IGuestApplication"/>.
    /// </summary>
    internal sealed class OfficeGuestApplication : IGuestApplication
    {
        /// <summary>
        /// Owner of the dispatcher through which every DataContext read happens.
        /// </summary>
        private readonly Window window;
        /// <summary>
        /// View model currently subscribed to, kept so its handler can be detached when the
        /// DataContext is replaced.
        /// </summary>
        private OfficeWindowViewModel observedViewModel;
        /// <summary>
        /// Last values sent or cached at start. A report is sent only when a new reading differs
        /// from these.
        /// </summary>
        private string lastCommandLine;
        private string lastTitle;
        private bool lastIsCloudFile;
        private bool lastIsModified;

        public OfficeGuestApplication(Window window)
        {
            this.window = window ?? throw new ArgumentNullException(nameof(window));
        }

        /// <summary>
        /// Invoke blocks the caller until the UI thread has read the value. The result is empty
        /// when the DataContext is not an OfficeWindowViewModel.
        /// </summary>
        public string CommandLine =>
            window.Dispatcher.Invoke(() => CurrentViewModel?.RestartCommandLine ?? string.Empty);

        public string Title =>
            window.Dispatcher.Invoke(() => CurrentViewModel?.DocumentTitle ?? string.Empty);

        public void StartReportingChanges()
        {
            window.DataContextChanged += OnDataContextChanged;
            ObserveViewModel(CurrentViewModel);

            // Command line and title are only cached here, so their first report waits for a
            // change. The two flags are reported at once.
            lastCommandLine = CurrentViewModel?.RestartCommandLine ?? string.Empty;
            lastTitle = CurrentViewModel?.DocumentTitle ?? string.Empty;
            lastIsCloudFile = CurrentViewModel?.IsTelreZoDocument ?? false;
            DockGuestRegistration.ReportIsCloudFile(lastIsCloudFile);
            lastIsModified = CurrentViewModel?.IsDocumentModified ?? false;
            DockGuestRegistration.ReportIsModified(lastIsModified);
        }

        /// <summary>
        /// Null when the DataContext is null or another type, which every caller maps to an empty
        /// string or false.
        /// </summary>
        private OfficeWindowViewModel CurrentViewModel => window.DataContext as OfficeWindowViewModel;

        private void ObserveViewModel(OfficeWindowViewModel viewModel)
        {
            // The same instance, including null to null, keeps its single existing subscription.
            if (ReferenceEquals(observedViewModel, viewModel))
                return;

            if (observedViewModel != null)
                observedViewModel.PropertyChanged -= OnViewModelPropertyChanged;

            observedViewModel = viewModel;

            if (observedViewModel != null)
                observedViewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A new DataContext may carry different values. For example, switching to null after
            // title "Doc1" reports an empty title.
            ObserveViewModel(CurrentViewModel);
            ReportCommandLineIfChanged();
            ReportTitleIfChanged();
            ReportIsCloudFileIfChanged();
            ReportIsModifiedIfChanged();
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // PropertyChanged may be raised on any thread, so the handler re-posts itself to keep
            // reads and cache updates on the UI thread.
            if (!window.Dispatcher.CheckAccess())
            {
                window.Dispatcher.BeginInvoke(new Action(() => OnViewModelPropertyChanged(sender, e)));
                return;
            }

            // A null or empty PropertyName matches none of these checks, so nothing is reported
            // for it.
            if (e.PropertyName == nameof(OfficeWindowViewModel.RestartCommandLine))
                ReportCommandLineIfChanged();

            if (e.PropertyName == nameof(OfficeWindowViewModel.DocumentTitle))
                ReportTitleIfChanged();

            if (e.PropertyName == nameof(OfficeWindowViewModel.IsTelreZoDocument))
                ReportIsCloudFileIfChanged();

            if (e.PropertyName == nameof(OfficeWindowViewModel.IsDocumentModified))
                ReportIsModifiedIfChanged();
        }

        private void ReportCommandLineIfChanged()
        {
            var commandLine = CurrentViewModel?.RestartCommandLine ?? string.Empty;
            if (commandLine == lastCommandLine)
                return;

            lastCommandLine = commandLine;
            DockGuestRegistration.ReportCommandLine(commandLine);
        }

        private void ReportTitleIfChanged()
        {
            var title = CurrentViewModel?.DocumentTitle ?? string.Empty;
            if (title == lastTitle)
                return;

            lastTitle = title;
            DockGuestRegistration.ReportTitle(title);
        }

        private void ReportIsCloudFileIfChanged()
        {
            var isCloudFile = CurrentViewModel?.IsTelreZoDocument ?? false;
            if (isCloudFile == lastIsCloudFile)
                return;

            lastIsCloudFile = isCloudFile;
            DockGuestRegistration.ReportIsCloudFile(isCloudFile);
        }

        private void ReportIsModifiedIfChanged()
        {
            var isModified = CurrentViewModel?.IsDocumentModified ?? false;
            if (isModified == lastIsModified)
                return;

            lastIsModified = isModified;
            DockGuestRegistration.ReportIsModified(isModified);
        }
    }
}
