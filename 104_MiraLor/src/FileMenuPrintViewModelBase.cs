/*
 * Abstract print-panel view model that lists the installed printers, keeps a working printer
 * selected, and sends jobs to that printer's queue. RefreshPrinters chains every refresh onto one
 * task. Each refresh loads printers on a worker thread, merges them into the observable Printers
 * collection, and selects a printer through a fallback chain of requested, persisted, Windows
 * default and then any listed printer. When the panel opens, the worker also starts a printer
 * snapshot that derived code can claim through TakePendingSnapshot during that refresh. The
 * selected and last-printed printer names are static, so every instance shares them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Linq;
using System.Printing;
using System.Printing.Interop;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Xml.Linq;
using CommonServiceLocator;
using QuareFen.Localization.Resources;
using QuareFen.Logging;
using Prism.Commands;
using MiraLor.Commands;
using MiraLor.Controls.FileMenuWindow;
using MiraLor.Controls.FileMenuWindow.Print.ViewModel;
using MiraLor.Utils.Analytics;

namespace MiraLor
{
    public abstract class FileMenuPrintViewModelBase : PageExportSettingsViewModel
    {
        #region Fields and properties

        /// <summary>
        /// Persisted configuration; its PrinterName is compared against PrinterFullName values to
        /// pick a preferred printer and to decide whether printer defaults must be loaded.
        /// </summary>
        protected LastUsedPrinerConfiguration lastUsedPrinerConfiguration;
        private readonly IGA4Analytics analytics;
        /// <summary>
        /// Backing field for Printer, written only through SetSelectedPrinter so the static
        /// selectedPrinterName stays in step.
        /// </summary>
        private PrinterInfo _printer;
        private ObservableCollection<PrinterInfo> printers;
        /// <summary>
        /// Lazily resolved queue of the selected printer; reset to null on every printer change so
        /// the next PrinterQueue read looks it up again.
        /// </summary>
        private PrintQueue _printerQueue;
        /// <summary>
        /// Ticket produced by the printer properties dialog; while null, UpdatedPrintTicket starts
        /// from the queue's own ticket. It is cleared whenever a printer is (re)selected.
        /// </summary>
        private PrintTicket selectedPrintTicket;
        // Full name of the printer currently selected in the panel.
        private static string selectedPrinterName;
        // Full name of the printer last committed through CommitLastPrintedPrinterName.
        private static string lastPrintedPrinterName;
        // Name of the Windows default printer, captured by GetWindowsDefaultPrinterName on each lookup.
        private static string lastResolvedWindowsDefaultPrinterName;
        /// <summary>
        /// Set only inside RefreshPrintersCore's loading block; cleared in its finally or when
        /// TakePendingSnapshot claims it.
        /// </summary>
        private PendingSnapshot pendingSnapshot;
        private bool isLoading;
        /// <summary>
        /// Nesting count behind IsLoading; never goes below zero.
        /// </summary>
        private int loadingDepth;

        private ICommand printCommand;
        private ICommand printerPropertiesCommand;
        private ICommand addNewPrinterCommand;
        #endregion END Fields and properties

        #region abstract methods
        /// <summary>
        /// Writes the panel settings into the ticket; the ref lets an implementation replace the
        /// ticket, and when UpdatedPrintTicket passes selectedPrintTicket the replacement is kept
        /// in that field.
        /// </summary>
        public abstract void UpdateTicketFromSettings(ref PrintTicket ticket);
        public abstract void UpdateSettingsFromTicket(PrintTicket ticket);

        /// <summary>
        /// Awaited by SelectPrinterCore after a non-null printer is set; an exception here makes
        /// the selection logic treat the printer as unusable and remove it from Printers.
        /// </summary>
        protected abstract Task InitPrint();
        #endregion

        /// <summary>
        /// The analytics service is resolved here, so the service locator must be configured before
        /// any instance is created.
        /// </summary>
        public FileMenuPrintViewModelBase()
        {
            this.SelectPrinterCommand = new Prism.Commands.DelegateCommand<PrinterInfo>(this.SelectPrinter);
            this.analytics = ServiceLocator.Current.GetInstance<MSGA4AnalyticsImpl>();
        }

        public event EventHandler Printed;
        public event EventHandler PrintStarted;
        public event EventHandler Activated;
        public event EventHandler Deactivated;

        public ObservableCollection<PrinterInfo> Printers
        {
            get
            {
                return printers;
            }
            set
            {
                SetProperty(ref printers, value);
            }
        }

        public bool IsLoading
        {
            get { return isLoading; }
            private set { SetProperty(ref isLoading, value); }
        }

        /// <summary>
        /// The single serialized task every RefreshPrinters call is chained onto, so concurrent callers
        /// never race in shared code such as UpdateSettingsFromTicket.
        /// </summary>
        private Task refreshChain = Task.CompletedTask;

        /// <summary>
        /// Returns null until Printers is loaded. Otherwise it searches local and connected queues
        /// for one whose Name equals the selected printer's PrinterName, keeps that one, and
        /// disposes the rest. When nothing matches, the field stays null and the search repeats on
        /// the next read.
        /// </summary>
        public PrintQueue PrinterQueue
        {
            get
            {
                if (Printers == null)
                    return null;

                if (_printerQueue == null)
                {
                    Log.WriteRelease("PrintPreview", $"get_PrinterQueue start");
                    using (LocalPrintServer printServer = new LocalPrintServer())
                    {
                        PrintQueueCollection pqc = printServer.GetPrintQueues(new[] { EnumeratedPrintQueueTypes.Local, EnumeratedPrintQueueTypes.Connections });
                        _printerQueue = pqc.FirstOrDefault(pq => pq.Name == Printer.PrinterName);
                        foreach (PrintQueue other in pqc)
                        {
                            if (other != _printerQueue) other.Dispose();
                        }
                    }
                    Log.WriteRelease("PrintPreview", $"get_PrinterQueue end");
                }
                return _printerQueue;
            }
        }

        /// <summary>
        /// With no dialog ticket, settings are applied to a fresh copy of the queue's current
        /// ticket on every read. With a dialog ticket, they are applied to that stored ticket, so
        /// later reads keep building on it.
        /// </summary>
        public PrintTicket UpdatedPrintTicket
        {
            get
            {
                if (selectedPrintTicket == null)
                {
                    PrintTicket ticket = CurrentPrintTicket;
                    if (ticket == null) return null;

                    UpdateTicketFromSettings(ref ticket);
                    return ticket;
                }
                else
                {
                    UpdateTicketFromSettings(ref selectedPrintTicket);
                    return selectedPrintTicket;
                }
            }
        }

        /// <summary>
        /// The user ticket is preferred over the queue default; any exception while reading either
        /// yields null, which callers treat as "cannot print".
        /// </summary>
        public PrintTicket CurrentPrintTicket
        {
            get
            {
                try
                {
                    return PrinterQueue?.UserPrintTicket ?? PrinterQueue?.DefaultPrintTicket;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// CanExecute is re-evaluated whenever Printers or Printer raises a change notification.
        /// </summary>
        public virtual ICommand Print
        {
            get
            {
                return printCommand ??
                    (printCommand = new PremiumFeatureCommand(
                        new Prism.Commands.DelegateCommand(OnPrint, CanPrint).ObservesProperty(() => Printers).ObservesProperty(() => Printer), "Print"));
            }
        }
        public virtual ICommand PrinterProperties
        {
            get
            {
                return printerPropertiesCommand ??
                      (printerPropertiesCommand = new Prism.Commands.DelegateCommand(OpenPrinterProperties, CanPrint).ObservesProperty(() => Printers).ObservesProperty(() => Printer));
            }
        }
        public virtual ICommand AddNewPrinter
        {
            get
            {
                return addNewPrinterCommand ??
                        (addNewPrinterCommand = new DelegateCommand(arg => InstallNewPrinter(arg)));
            }
        }

        public ICommand SelectPrinterCommand { get; }

        /// <summary>
        /// Setting does not assign the field directly; it runs SelectPrinterCommand. The value is
        /// looked up by full name in Printers and may be replaced by a fallback, and InitPrint can
        /// still be running when the setter returns.
        /// </summary>
        public PrinterInfo Printer
        {
            get { return _printer; }
            set
            {
                SelectPrinterCommand.Execute(value);
            }
        }

        /// <summary>
        /// Used when the panel opens, to drop a selection that was never printed with. It picks the
        /// persisted printer, else the last printed one, else the last resolved Windows default. It
        /// does nothing if none is listed or the match is already selected, and it does not run
        /// InitPrint; the refresh that follows forces that.
        /// </summary>
        private void RevertUncommittedPrinterSelection()
        {
            var preferred = FindPrinter(lastUsedPrinerConfiguration?.PrinterName)
                         ?? FindPrinter(lastPrintedPrinterName)
                         ?? FindPrinter(lastResolvedWindowsDefaultPrinterName);
            if (preferred == null || ReferenceEquals(preferred, _printer)) return;

            _printerQueue = null;
            selectedPrintTicket = null;
            SetSelectedPrinter(preferred);
            RaisePropertyChanged(nameof(Printer));
        }

        /// <summary>
        /// Static, so the committed name is shared by every instance and seeds the next panel's
        /// fallback chain.
        /// </summary>
        protected static void CommitLastPrintedPrinterName(string printerFullName)
        {
            lastPrintedPrinterName = printerFullName;
        }

        /// <summary>
        /// Falls back to the Windows default when no printer has been selected in any instance.
        /// </summary>
        public static string GetSelectedPrinterName()
        {
            return ResolveOrWindowsDefault(selectedPrinterName);
        }

        /// <summary>
        /// Runs the same lookup on a thread-pool thread.
        /// </summary>
        public static Task<string> GetSelectedPrinterNameAsync()
        {
            return Task.Run(GetSelectedPrinterName);
        }

        public static string GetLastPrintedPrinterName()
        {
            return ResolveOrWindowsDefault(lastPrintedPrinterName);
        }

        /// <summary>
        /// Returns the preferred name unchanged when it is non-empty; otherwise returns the default
        /// printer from PrinterSettings, or an empty string if that throws. Unlike
        /// GetWindowsDefaultPrinterName, it does not update lastResolvedWindowsDefaultPrinterName.
        /// </summary>
        private static string ResolveOrWindowsDefault(string preferred)
        {
            if (!string.IsNullOrEmpty(preferred)) return preferred;

            try
            {
                return new System.Drawing.Printing.PrinterSettings().PrinterName;
            }
            catch
            {
                return string.Empty;
            }
        }

        #region Print actions

        /// <summary>
        /// Task that implements the print algorithm.
        /// </summary>
        public virtual Task PrintCore()
        {
            // Base implementation has no task, so callers of PrintTheDocument must handle a null
            // Task.
            return null;
        }

        /// <summary>
        /// Handler for validating controls before starting to print. Default is true.
        /// </summary>
        public virtual bool ValidateControls()
        {
            return true;
        }

        /// <summary>
        /// Returns null when validation fails, without calling PrintCore.
        /// </summary>
        public Task PrintTheDocument()
        {
            if (!ValidateControls())
                return null;

            return PrintCore();
        }

        public void OnActivated()
        {
            // Resets the inherited flag that OnPrint reports to analytics, so only changes made
            // during this activation are counted.
            printSettingsChanged = false;
            Activated?.Invoke(this, EventArgs.Empty);
        }

        public void OnPrinted()
        {
            Log.WriteRelease("Print", "Printed.");
            Printed?.Invoke(this, EventArgs.Empty);
        }

        public void OnDeactivated()
        {
            Deactivated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns an unstarted task, so the caller must start it. Nothing is queued, and Printed
        /// is not raised, when the queue or ticket is null. Exceptions are logged and rethrown,
        /// faulting the task, and Printed is raised on whatever thread runs it.
        /// </summary>
        public virtual Task PrintXPS(string printJobTitle, string xpsFileName, IProgress<float> progressFrom0To1 = null)
        {
            return new Task(() =>
            {
                try
                {
                    PrintQueue pq = PrinterQueue;
                    PrintTicket currentTicket = UpdatedPrintTicket;

                    if (pq != null && currentTicket != null)
                    {
                        pq.AddJob(printJobTitle, xpsFileName, true, currentTicket);
                        OnPrinted();
                    }
                }
                catch (Exception e)
                {
                    Log.WriteRelease("Print", $"Failed to add the print job. Exception: {e}");
                    throw;
                }
            });
        }

        /// <summary>
        /// Round-trips the current ticket through a DEVMODE buffer: it converts the ticket, lets
        /// the native properties dialog edit the buffer in place, converts the result back into
        /// selectedPrintTicket, and pushes it into the settings. Any failure is logged and
        /// swallowed.
        /// </summary>
        public void OpenPrinterProperties()
        {
            try
            {
                using (PrintTicketConverter ptc = new PrintTicketConverter(PrinterQueue.FullName, PrinterQueue.ClientPrintSchemaVersion))
                {
                    IntPtr windowHandle = new WindowInteropHelper(EldaNix.Current.MainWindow).Handle;
                    byte[] tmpDevMode = ptc.ConvertPrintTicketToDevMode(UpdatedPrintTicket, BaseDevModeType.UserDefault);
                    // Pinned so the garbage collector cannot move the array while native code
                    // reads and writes through pDevMode; the handle is freed in the finally.
                    GCHandle devModeHandle = GCHandle.Alloc(tmpDevMode, GCHandleType.Pinned);
                    try
                    {
                        IntPtr pDevMode = devModeHandle.AddrOfPinnedObject();

                        // DM_IN_BUFFER | DM_IN_PROMPT | DM_OUT_BUFFER
                        PrinterPropertiesDialog.DocumentProperties(windowHandle, IntPtr.Zero, PrinterQueue.FullName, pDevMode, pDevMode, 14);

                        this.selectedPrintTicket = ptc.ConvertDevModeToPrintTicket(tmpDevMode);
                    }
                    finally
                    {
                        devModeHandle.Free();
                    }
                    // Runs after the handle is freed, because only the managed ticket is needed
                    // from here on.
                    UpdateSettingsFromTicket(selectedPrintTicket);
                }
            }
            catch (Exception e)
            {
                Log.WriteRelease("Print", $"Failed to open printer properties. Exception: {e}");
            }
        }

        /// <summary>
        /// The handler is attached before Add so the completion is not missed; Devices_AddFinished
        /// detaches it after refreshing.
        /// </summary>
        public void InstallNewPrinter(object arg)
        {
            MiraLor.Device.Devices device = new MiraLor.Device.Devices();
            device.AddFinished += Devices_AddFinished;
            device.Add();
        }

        /// <summary>
        /// Chains every call onto <see cref="refreshChain"/> so concurrent callers are serialized.
        /// </summary>
        public Task RefreshPrinters(bool panelOpening = false)
        {
            if (panelOpening) RevertUncommittedPrinterSelection();
            var previous = refreshChain;
            refreshChain = RunRefreshAfter(previous, panelOpening);
            return refreshChain;
        }

        private async Task RunRefreshAfter(Task previousRefresh, bool opening)
        {
            // A failed earlier refresh is ignored here so the chain keeps moving; that failure
            // still surfaces to the caller who received that earlier task.
            try { await previousRefresh; } catch { }
            await RefreshPrintersCore(opening);
        }

        private async Task RefreshPrintersCore(bool panelOpening)
        {
            // Names and the window handle are read here, before the worker starts, so the worker
            // does not touch the UI-bound Printer property.
            var hwndOwner = PrinterUtils.GetMainWindowHandle();
            // Capture the relevant printer names on the UI thread before Task.Run so the worker is headless.
            string currentPrinterFullName = Printer?.PrinterFullName;
            string lastUsedPrinterFullName = lastUsedPrinerConfiguration?.PrinterName;
            string committedPrinterFullName = lastPrintedPrinterName;

            // Enumerate printers off-thread and, when the panel opens, start the snapshot of the
            // printer that will be selected.
            var (loadedPrinters, pendingSnapshot) = await Task.Run(() =>
            {
                var loaded = PrinterUtils.LoadPrintersWithoutIcons();
                if (!panelOpening) return (loaded, (PendingSnapshot)null);

                // Worker-side guess at the printer that will be selected. Unlike the UI-side
                // choice below, it also considers the Windows default and the first loaded
                // printer, so the snapshot can target a printer that is not selected in the end.
                var newPrinter = FindPrinter(loaded, currentPrinterFullName)
                              ?? FindPrinter(loaded, lastUsedPrinterFullName)
                              ?? FindPrinter(loaded, committedPrinterFullName)
                              ?? FindPrinter(loaded, GetWindowsDefaultPrinterName())
                              ?? loaded.FirstOrDefault();
                if (newPrinter == null) return (loaded, (PendingSnapshot)null);

                // Start the snapshot now so it can be consumed later through TakePendingSnapshot.
                bool loadDefaults = !CanRestoreLastUsedConfigurationFor(newPrinter.PrinterFullName);
                var snapshotTask = PrinterUtils.GetPrinterSnapshotAsync(
                    newPrinter.PrinterName, newPrinter.PrinterFullName, loadDefaults, CancellationToken.None);
                // Observes a fault so the exception is not left unobserved when nobody claims the
                // snapshot.
                _ = snapshotTask.ContinueWith(t => { var _ = t.Exception; },
                    TaskContinuationOptions.OnlyOnFaulted);
                return (loaded, new PendingSnapshot(newPrinter.PrinterFullName, loadDefaults, snapshotTask));
            });

            // Skip the rebind when the list and displayed names are unchanged and the panel is not opening.
            bool printersChanged = !PrintersAreUnchanged(loadedPrinters);
            // Without a panel opening no snapshot was created, so returning early discards nothing
            // and leaves the loading state untouched.
            if (!printersChanged && !panelOpening) return;

            // Stored before selection so code reached from SelectPrinterSafe, such as InitPrint,
            // can claim it through TakePendingSnapshot.
            this.pendingSnapshot = pendingSnapshot;
            BeginLoading();
            try
            {
                if (printersChanged) MergePrinters(loadedPrinters);

                // Prefer the printer the user is already looking at, then fall back to the persisted
                // one, then to the last committed printer. SelectPrinterSafe falls back to the Windows
                // default on its own when the target is unreachable.
                var newPrinter = FindPrinter(Printer?.PrinterFullName)
                              ?? FindPrinter(lastUsedPrinerConfiguration?.PrinterName)
                              ?? FindPrinter(lastPrintedPrinterName);
                // When the panel opens, InitPrint is forced even if the same printer stays
                // selected.
                await SelectPrinterSafe(newPrinter, panelOpening);
                // Printers were loaded without icons, so icons are filled in later at Background
                // dispatcher priority.
                if (printersChanged) ScheduleIconResolution(hwndOwner);
            }
            finally
            {
                this.pendingSnapshot = null;
                EndLoading();
            }
        }

        /// <summary>
        /// True only when a configuration exists and its PrinterName equals the given non-null full
        /// name.
        /// </summary>
        protected bool CanRestoreLastUsedConfigurationFor(string printerFullName)
        {
            return lastUsedPrinerConfiguration != null
                && printerFullName != null
                && lastUsedPrinerConfiguration.PrinterName == printerFullName;
        }

        /// <summary>
        /// Claims the snapshot the in-flight refresh already started off-thread, so a following
        /// UpdateSettingsFromTicket consumes it instead of issuing a duplicate call.
        /// The pending snapshot is always cleared; null is returned when it does not match the request.
        /// </summary>
        protected Task<PrinterSnapshot> TakePendingSnapshot(string printerFullName, bool loadPrinterDefaults)
        {
            // Cleared before validation, so a second call always gets null. Example: a pending
            // snapshot for X with LoadedDefaults false returns null for (X, true) but the snapshot
            // for (X, false); a snapshot that loaded defaults serves both requests.
            var pending = this.pendingSnapshot;
            this.pendingSnapshot = null;
            if (pending == null
                || string.IsNullOrEmpty(printerFullName)
                || pending.PrinterFullName != printerFullName
                || (loadPrinterDefaults && !pending.LoadedDefaults))
            {
                return null;
            }
            return pending.Snapshot;
        }

        private void ScheduleIconResolution(IntPtr hwndOwner)
        {
            // The list copy is taken when the dispatcher runs the callback, not when it is
            // scheduled.
            EldaNix.Current.Dispatcher.BeginInvoke(
                new Action(() => PrinterUtils.ResolvePrinterIcons(Printers?.ToList(), hwndOwner)),
                System.Windows.Threading.DispatcherPriority.Background);
        }

        // Compares the freshly loaded printer list against the displayed one by name, tooltip
        // status and description.
        private bool PrintersAreUnchanged(System.Collections.Generic.List<PrinterInfo> loadedPrinters)
        {
            // A null displayed list or a different count counts as changed; otherwise every loaded
            // printer must be found by full name with equal tooltip status and description.
            if (Printers == null || Printers.Count != loadedPrinters.Count) return false;

            foreach (var loaded in loadedPrinters)
            {
                var existing = FindPrinter(loaded.PrinterFullName);
                if (existing == null || existing.TooltipStatus != loaded.TooltipStatus || existing.PrinterDescription != loaded.PrinterDescription)
                    return false;
            }
            return true;
        }

        // Updates the existing PrinterInfo instances in place instead of replacing the collection.
        private void MergePrinters(System.Collections.Generic.List<PrinterInfo> loadedPrinters)
        {
            // First load assigns a new collection, which raises the Printers change notification.
            if (Printers == null)
            {
                Printers = new ObservableCollection<PrinterInfo>(loadedPrinters);
                return;
            }

            var loadedNames = new System.Collections.Generic.HashSet<string>(loadedPrinters.Select(p => p.PrinterFullName));
            // Iterates backwards so RemoveAt does not shift the indices still to be visited.
            for (int i = Printers.Count - 1; i >= 0; i--)
            {
                if (!loadedNames.Contains(Printers[i].PrinterFullName))
                    Printers.RemoveAt(i);
            }

            foreach (var loaded in loadedPrinters)
            {
                var existing = FindPrinter(loaded.PrinterFullName);
                if (existing == null)
                {
                    Printers.Add(loaded);
                }
                else
                {
                    // Existing instances are kept, so references such as _printer and the
                    // ReferenceEquals test in RevertUncommittedPrinterSelection stay valid.
                    existing.PrinterDescription = loaded.PrinterDescription;
                    existing.TooltipStatus = loaded.TooltipStatus;
                    existing.StatusDescription = loaded.StatusDescription;
                    // Loaded entries usually have no icon, so a null image must not erase an icon
                    // that was already resolved.
                    if (loaded.Image != null) existing.Image = loaded.Image;
                }
            }
        }

        // Nested loading calls are counted, so IsLoading is cleared only when the outermost one ends.
        protected void BeginLoading()
        {
            // Only the outermost call sets IsLoading.
            if (++loadingDepth == 1) IsLoading = true;
        }

        protected void EndLoading()
        {
            if (loadingDepth > 0 && --loadingDepth == 0) IsLoading = false;
        }

        protected virtual void OnPrintStarted()
        {
            PrintStarted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Tries the requested and persisted printers, then the Windows default, then every listed
        /// printer. The shared tried set stops a name from being attempted twice. Failed printers
        /// are removed only after all stages, so Printers is not modified while the last stage
        /// enumerates it. Example: if P fails and D (the default) fails, the last stage walks
        /// Printers, skipping P and D.
        /// </summary>
        private async Task SelectPrinterSafe(PrinterInfo newPrinter, bool forceInitPrint = false)
        {
            var tried = new System.Collections.Generic.HashSet<string>();
            var printersToRemove = new System.Collections.Generic.List<PrinterInfo>();

            // Maps the request to the instance in Printers by full name, giving null when it is
            // not listed.
            var preferred = new[] { FindPrinter(newPrinter), FindPrinter(lastUsedPrinerConfiguration?.PrinterName) };
            bool selected = await TrySelectFirstWorkingPrinter(preferred, tried, printersToRemove, forceInitPrint);

            string windowsDefaultName = null;
            if (!selected)
            {
                // Looked up on the thread pool; this also refreshes the static
                // lastResolvedWindowsDefaultPrinterName.
                windowsDefaultName = await Task.Run(GetWindowsDefaultPrinterName);
                selected = await TrySelectFirstWorkingPrinter(new[] { FindPrinter(windowsDefaultName) },
                    tried, printersToRemove, forceInitPrint);
            }
            if (!selected)
            {
                // An unloaded list gives an empty sequence, leaving nothing selected by this
                // stage.
                var fallback = Printers as System.Collections.Generic.IEnumerable<PrinterInfo> ?? Enumerable.Empty<PrinterInfo>();
                await TrySelectFirstWorkingPrinter(fallback, tried, printersToRemove, forceInitPrint);
            }

            printersToRemove.ForEach(RemovePrinter);
        }

        // Returns true as soon as one candidate has been selected without an exception, so a failing
        // target degrades to a fallback (user config -> Windows default -> first in the Printers list)
        // instead of surfacing the exception to the UI.
        private async Task<bool> TrySelectFirstWorkingPrinter(System.Collections.Generic.IEnumerable<PrinterInfo> candidates, System.Collections.Generic.HashSet<string> tried, System.Collections.Generic.List<PrinterInfo> printersToRemove, bool forceInitPrint = false)
        {
            foreach (var candidate in candidates ?? Enumerable.Empty<PrinterInfo>())
            {
                // Null candidates and full names already attempted in an earlier stage are
                // skipped.
                if (candidate == null || !tried.Add(candidate.PrinterFullName)) continue;

                try
                {
                    await SelectPrinterCore(candidate, forceInitPrint);
                    return true;
                }
                catch (Exception e)
                {
                    Log.WriteRelease("Print", $"Removing printer {candidate.PrinterFullName}. Exception: {e.StackTrace}");
                    printersToRemove.Add(candidate);
                }
            }

            return false;
        }

        /// <summary>
        /// Refreshes once the device-add flow reports completion, then detaches so the Devices
        /// instance is not kept subscribed.
        /// </summary>
        private async void Devices_AddFinished(object sender, EventArgs e)
        {
            await RefreshPrinters();
            ((MiraLor.Device.Devices)sender).AddFinished -= Devices_AddFinished;
        }

        private PrinterInfo FindPrinter(PrinterInfo printer) => FindPrinter(printer?.PrinterFullName);

        /// <summary>
        /// Returns null while Printers is null; unlike the static overload, it does not
        /// short-circuit on an empty name.
        /// </summary>
        private PrinterInfo FindPrinter(string fullName)
        {
            return Printers?.FirstOrDefault(pi => pi.PrinterFullName == fullName);
        }

        /// <summary>
        /// Works on a plain list, so the worker thread can use it before the results reach the
        /// observable collection.
        /// </summary>
        internal static PrinterInfo FindPrinter(System.Collections.Generic.List<PrinterInfo> list, string fullName)
        {
            if (string.IsNullOrEmpty(fullName)) return null;
            return list.FirstOrDefault(pi => pi.PrinterFullName == fullName);
        }

        /// <summary>
        /// Immutable record of a snapshot started off-thread: the printer it targets, whether it
        /// loaded defaults, and the task.
        /// </summary>
        private sealed class PendingSnapshot
        {
            public PendingSnapshot(string printerFullName, bool loadedDefaults, Task<PrinterSnapshot> snapshot)
            {
                PrinterFullName = printerFullName;
                LoadedDefaults = loadedDefaults;
                Snapshot = snapshot;
            }

            public string PrinterFullName { get; }
            public bool LoadedDefaults { get; }
            public Task<PrinterSnapshot> Snapshot { get; }
        }

        /// <summary>
        /// Caches the result in a static for RevertUncommittedPrinterSelection; logs the error and
        /// returns null on failure.
        /// </summary>
        private string GetWindowsDefaultPrinterName()
        {
            try
            {
                lastResolvedWindowsDefaultPrinterName = new PrinterSettings().PrinterName;
                return lastResolvedWindowsDefaultPrinterName;
            }
            catch (Exception e)
            {
                Log.WriteRelease("Print", $"Failed to resolve the Windows default printer, continuing without it. Exception: {e}");
                return null;
            }
        }

        /// <summary>
        /// The dialog ticket is always cleared, even when the same printer stays selected.
        /// Reinitialization happens for a forced call, a null printer, or a different instance.
        /// Exceptions from InitPrint propagate to TrySelectFirstWorkingPrinter, which treats the
        /// printer as failed.
        /// </summary>
        private async Task SelectPrinterCore(PrinterInfo newPrinter, bool forceInitPrint = false)
        {
            selectedPrintTicket = null;
            if (forceInitPrint || newPrinter == null || _printer != newPrinter)
            {
                // _printerQueue may end up invalid after SelectPrinter, therefore we must reset it
                _printerQueue = null;
                SetSelectedPrinter(newPrinter);
                RaisePropertyChanged(nameof(Printer));

                if (newPrinter != null)
                {
                    await InitPrint();
                }

                NotifyPropertyChanged(nameof(Printer));
            }
        }

        /// <summary>
        /// Command target; async void, so the command returns before selection finishes.
        /// </summary>
        private async void SelectPrinter(PrinterInfo newPrinter)
        {
            await SelectPrinterSafe(newPrinter);
        }

        private void OnPrint()
        {
            // Tracked before validation, so an attempt is recorded even when validation stops the
            // print.
            analytics.TrackPrintFile(this.printSettingsChanged);
            if (!ValidateControls())
                return;

            // Printing runs through the routed Print command targeted at the main window;
            // PrintStarted fires after Execute returns.
            ApplicationCommands.Print.Execute(this, Application.Current.MainWindow);
            OnPrintStarted();
        }

        private bool CanPrint()
        {
            // Requires both a non-empty list and a selected printer; a null list counts as false.
            return Printers?.Count() > 0 && Printer != null;
        }

        private void SetSelectedPrinter(PrinterInfo printer)
        {
            _printer = printer;
            // The static name is shared by every instance and read through GetSelectedPrinterName.
            selectedPrinterName = printer?.PrinterFullName;
        }

        private void RemovePrinter(PrinterInfo pi)
        {
            // Removes by full name, so it works even if the failing instance is not the one held
            // in Printers.
            var existingPrinter = FindPrinter(pi);
            if (existingPrinter != null) Printers.Remove(existingPrinter);
        }
        #endregion
    }
}
