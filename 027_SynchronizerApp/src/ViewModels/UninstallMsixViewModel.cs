/*
 * Dialog view model that removes a fixed set of MSIX packages through the Windows PackageManager.
 * OnDialogOpened picks the package family names and status text from the dialog parameters. The
 * uninstall command then walks those names, removes each package the installation checker finds,
 * and pushes per-package progress through the dispatcher. A finished run ends with a completed
 * message and Success status. Cancel signals the shared CancellationTokenSource and closes the
 * dialog, while failures log, show a generic error and close. Closing disposes the object, after
 * which Cancel and the uninstall routine throw ObjectDisposedException.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using Windows.ApplicationModel;
using Windows.Foundation;
using Windows.Management.Deployment;
using MiraLor.Installations;
using Prism.Commands;
using SynchronizerApp.Dialogs.DialogParameters;
using SynchronizerApp.Dialogs.DialogResults;
using SynchronizerApp.DialogServices;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Synchronizer.Localization.Resources;

namespace SynchronizerApp.ViewModels
{
    internal class UninstallMsixViewModel : DialogAware, IDisposable
    {
        /// <summary>
        /// One token source for the dialog's lifetime; Cancel signals it and Dispose releases it.
        /// </summary>
        private readonly CancellationTokenSource cts;
        private readonly PackageManager packageManager;
        private readonly InstallationChecker installationChecker;
        private readonly IDialogService dialogService;
        private readonly IDispatcher dispatcher;
        private readonly ILogger logger;
        private bool finished;
        private bool disposed;
        private uint percentage;
        private IEnumerable<string> packageFamilyNames;
        private string statusMessage;
        private UninstallStatus status;
        private bool isSideLoading;

        public UninstallMsixViewModel(InstallationChecker installationChecker, IDialogService dialogService, IDispatcher dispatcher,
            ILogger logger)
        {
            this.installationChecker = installationChecker;
            this.dialogService = dialogService;
            this.dispatcher = dispatcher;
            this.logger = logger;
            packageManager = new PackageManager();
            cts = new CancellationTokenSource();

            // ObservesProperty re-queries CanExecuteUninstall whenever Status changes. The command
            // is enabled only while Status is None and turns off as soon as a run starts.
            UninstallCommand = new DelegateCommand(Uninstall, CanExecuteUninstall).ObservesProperty(() => Status);
            CancelCommand = new DelegateCommand(Cancel);
            ContinueCommand = new DelegateCommand(Continue);
            packageFamilyNames = [];
        }

        private void Continue()
        {
            // Continue closes with a positive result, whereas Cancel and failures close with null.
            var result = new UninstallMsixDialogResult(true);
            RaiseRequestClose(result);
        }

        public uint Percentage
        {
            get => percentage;
            private set => SetProperty(ref percentage, value);
        }

        public UninstallStatus Status
        {
            get => status;
            set => SetProperty(ref status, value);
        }

        public string StatusMessage
        {
            get => statusMessage;
            private set => SetProperty(ref statusMessage, value);
        }

        public bool IsSideLoading
        {
            get => isSideLoading;
            private set => SetProperty(ref isSideLoading, value);
        }

        public ICommand UninstallCommand { get; }

        public ICommand CancelCommand { get; }

        public ICommand ContinueCommand { get; }

        /// <summary>
        /// Always true, so a bound progress bar stays indeterminate whatever Percentage holds.
        /// </summary>
        public bool IsIndeterminate => true;

        private bool CanExecuteUninstall() =>
            status == UninstallStatus.None;

        /// <summary>
        /// Only signals the token. The running removal ends in the OperationCanceledException catch
        /// of UninstallMsixPackages, which just logs.
        /// </summary>
        private  void Cancel()
        {
            ThrowIfDisposed();
            cts.Cancel();
            RaiseRequestClose(null);
        }

        private async void Uninstall()
        {
            await UninstallMsixPackages(packageFamilyNames, cts.Token);
        }

        public override void OnDialogOpened(IDialogParameters parameters)
        {
            // Any other parameter type leaves the name list empty and no status message, so a run
            // finds nothing to remove and goes straight to Success.
            if (parameters is UninstallMsixDialogParameters parameter)
            {
                IsSideLoading = parameter.IsSideLoading;
                // Sideloaded installs and store installs use different pairs of package family
                // names and different status texts.
                if (IsSideLoading)
                {
                    packageFamilyNames = ["QuareFen.TelreZoSync_bvgb55c3tfatp", "QuareFen.TelreZoSync_87zyngj3ancnj"];
                    StatusMessage = DriveStrings.OSS_UninstallSideLoading;
                }
                else
                {
                    packageFamilyNames = ["QuareFen.TelreZo_8m57vzdwnbybp", "QuareFen.TelreZoTest_8m57vzdwnbybp"];
                    StatusMessage = DriveStrings.OSS_UninstallMicrosoftStore;
                }
            }
        }

        private async Task UninstallMsixPackages(IEnumerable<string> packageFamilyNames,
            CancellationToken cancellationToken)
        {
            ThrowIfDisposed();

            try
            {
                Status = UninstallStatus.InProgress;

                // Names are processed one after another. A name the checker cannot find is skipped
                // without error and does not stop the run.
                foreach (var packageFamilyName in packageFamilyNames)
                {
                    // Progress restarts at zero for each package.
                    this.Percentage = 0;

                    if (installationChecker.FindPackage(packageFamilyName, out Package package))
                    {
                        IAsyncOperationWithProgress<DeploymentResult, DeploymentProgress> opResult =
                            packageManager.RemovePackageAsync(package.Id.FullName);

                        // Progress callbacks are passed through the dispatcher before the bound
                        // Percentage is set.
                        opResult.Progress =
                            new AsyncOperationProgressHandler<DeploymentResult, DeploymentProgress>((op, progress) =>
                            {
                                dispatcher.InvokeAsync(() =>
                                {
                                    Percentage = progress.percentage;
                                });
                            });

                        logger.LogInfo($"Uninstalling {package.Id.FullName}");

                        // The token only stops the wait and raises OperationCanceledException.
                        // That lands in its own catch below; Cancel already closes the dialog.
                        DeploymentResult result = await opResult.AsTask(cancellationToken);

                        // Any error text or extended error counts as failure. The extended error
                        // is thrown, and the general catch below logs it, shows the generic error
                        // and closes the dialog.
                        if (!string.IsNullOrEmpty(result.ErrorText) || result.ExtendedErrorCode != null)
                        {
                            logger.LogError($"Uninstall failed with {result.ErrorText}", result.ExtendedErrorCode);
                            throw result.ExtendedErrorCode;
                        }

                        logger.LogInfo("Uninstall completed");
                    }
                }
                // The completion text follows the same sideloading flag chosen when the dialog
                // opened.
                StatusMessage = IsSideLoading ? DriveStrings.OSS_UninstallSideLoadingCompleted :
                    DriveStrings.OSS_UninstallMicrosoftStoreCompleted;
                // Set once all packages have been processed.
                Status = UninstallStatus.Success;
            }
            catch (OperationCanceledException)
            {
                logger.LogInfo("Uninstall canceled");
            }
            catch (Exception ex)
            {
                logger.LogError("Uninstall failed: ", ex);
                dialogService.ShowGenericError();
                RaiseRequestClose(null);
            }
        }

        public override void OnDialogClosed()
        {
            base.OnDialogClosed();

            // Closing disposes the view model, so it serves one dialog only; later Cancel or
            // uninstall calls throw.
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag makes repeated calls no-ops. The token source is released only on the
        /// explicit Dispose path.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                cts?.Dispose();
            }

            disposed = true;
        }

        private void ThrowIfDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(UninstallMsixViewModel),
                    "Disposed object is called");
            }
        }
    }
}
