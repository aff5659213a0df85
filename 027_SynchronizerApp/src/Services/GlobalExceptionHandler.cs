/*
 * Handles process-wide exceptions for the WPF application: first-chance SQLite and out-of-memory
 * exceptions, exceptions left unhandled on the dispatcher, unobserved task exceptions and
 * unhandled AppDomain exceptions. In the disk-full and memory-full cases it shows an error dialog
 * on the UI thread and then ends the process with an exit code; the other cases are logged. Each
 * handler has its own atomic flag, so a handler that throws again, or is entered from two threads,
 * does not run twice at once. The disk and memory paths share one flag, so only the first of them
 * to claim it shows a dialog.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using log4net;
using QuareFen;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.ExceptionHandler;
using OfficeSuite.Framework;
using SynchronizerApp.DialogServices;
using Synchronizer.Localization.Resources;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;
using System.Data.SQLite;
using System.Runtime.ExceptionServices;

namespace SynchronizerApp.Services
{
    public class GlobalExceptionHandler(Application application, ILogger logger, IDialogService dialogService) : ExceptionHandlerBase(application)
    {
        /// <summary>
        /// Each flag is claimed by CompareAndSet(false, true), and its handler goes on only if that
        /// call succeeds.
        /// </summary>
        private AtomicBoolean insideFirstChanceExceptionHandler = new AtomicBoolean(false);
        private AtomicBoolean insideHandleDiskOrMemoryFull = new AtomicBoolean(false);
        private AtomicBoolean insideApplicationDispatcherUnhandledHandler = new AtomicBoolean(false);
        private AtomicBoolean insideCurrentDomainUnhandledExceptionHandler = new AtomicBoolean(false);

        protected override void CurrentDomainFirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
            // Logging or dialog code inside this handler can itself throw and raise a new
            // first-chance event. The flag makes that nested call return at once.
            if (!insideFirstChanceExceptionHandler.CompareAndSet(false, true))
                return;

            try
            {
                // handles either an SQLiteException or an OutOfMemoryException (7 -> OOM, 10 and 13 -> out of disk space)
                //https://www.sqlite.org/rescode.html#full
                HandleDiskFullException(e);
                // Both checks run for every first-chance exception. Anything either one throws is
                // swallowed by the empty catch, so the handler itself does not raise.
                HandleMemoryFullException(e);
            }
            catch { }
            finally
            {
                insideFirstChanceExceptionHandler.SetValue(false);
            }
        }

        private void HandleDiskFullException(FirstChanceExceptionEventArgs e)
        {
            if (e.Exception is SQLiteException sqliteException)
            {
                if (sqliteException.ErrorCode == 13 || sqliteException.ErrorCode == 10)
                {
                    // Claims the shared disk/memory flag here, which is why HandleDiskFull does
                    // not check it again.
                    if (insideHandleDiskOrMemoryFull.CompareAndSet(false, true))
                    {
                        HandleDiskFull();
                    }
                }
            }
        }

        private void HandleMemoryFullException(FirstChanceExceptionEventArgs e)
        {
            if (e.Exception is SQLiteException sqliteException)
            {
                if (sqliteException.ErrorCode == 7)
                {
                    // Both an SQLite error code of 7 and a plain OutOfMemoryException end up in
                    // the same memory-full path.
                    HandleMemoryFull();
                }
            }
            else if (e.Exception is OutOfMemoryException)
            {
                HandleMemoryFull();
            }
        }

        private void HandleMemoryFull()
        {
            if (insideHandleDiskOrMemoryFull.CompareAndSet(false, true))
            {
                // Invoke blocks the thread that hit the exception until the dialog is dismissed
                // and the process exits.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    dialogService.ShowErrorNotification(DriveStrings.OSS_MemoryFullDialogMessage,
                        DriveStrings.OSS_MemoryFullDialogTitle);

                    // Exit code 113 marks memory-full; HandleDiskFull uses 112.
                    Environment.Exit(113);
                    insideHandleDiskOrMemoryFull.SetValue(false);
                });
            }
        }

        private void HandleDiskFull()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                dialogService.ShowErrorNotification(DriveStrings.OSS_DiskFullDialogMessage,
                    DriveStrings.OSS_DiskFullDialogTitle);

                Environment.Exit(112);
                insideHandleDiskOrMemoryFull.SetValue(false);
            });
        }

        protected override void ApplicationDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            if (!insideApplicationDispatcherUnhandledHandler.CompareAndSet(false, true))
                return;

            try
            {
                var ex = e.Exception;
                var exType = ex.GetType();

                // Compares exact types, so derived types such as TaskCanceledException do not
                // match and stay unhandled.
                if (exType == typeof(System.ObjectDisposedException) ||
                    exType == typeof(System.OperationCanceledException))
                {
                    // Marking the event handled stops WPF from treating these two exception types
                    // as fatal. For any other type, Handled is left unchanged and the exception is
                    // only logged.
                    e.Handled = true;
                }

                logger.LogError("DispatcherUnhandledException", ex);
            }
            finally
            {
                insideApplicationDispatcherUnhandledHandler.SetValue(false);
            }
        }

        protected override void TaskSchedulerUnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
        {
            // Only logs; this handler does not mark the exception as observed.
            logger.LogError("UnobservedTaskException", e.Exception);
        }

        protected override void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The flag is set here and not cleared in this method, so only the first call logs and
            // later calls return early.
            if (!insideCurrentDomainUnhandledExceptionHandler.CompareAndSet(false, true))
                return;

            if (e.ExceptionObject is Exception ex)
            {
                logger.LogError("UnhandledException", ex);
            }
            else
            {
                // A thrown object that is not an Exception is logged through its string form.
                logger.LogError($"UnhandledException: {e.ExceptionObject}");
            }
        }
    }
}
