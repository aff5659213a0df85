/*
 * Installs process-wide exception hooks when constructed: domain-level unhandled and first-chance
 * exceptions, unobserved task exceptions and WPF dispatcher exceptions. Three of them only log,
 * with the dispatcher hook also marking disposal and cancellation errors as handled so the
 * application keeps running. The first-chance hook inspects every thrown exception for disk-full
 * errors from SQLite or file I/O and, on the first one, shows an error dialog on the UI thread and
 * exits the process. Two atomic flags keep that path from re-entering itself.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.App.Windows;
using MiraLor.Localization;
using QuareFen.Wpf.Dialogs;

namespace OfficeSuite.Organizer.Wpf.Core
{
    public class GlobalExceptionHandler
    {
        private readonly Application application;

        private readonly ILogger logger;
        
        private readonly ILocalization localization;

        /// <summary>
        /// First-chance events fire for every throw, including throws inside this handler, so this
        /// flag stops the handler from recursing into itself.
        /// </summary>
        private AtomicBoolean insideFirstChanceExceptionHandler = new AtomicBoolean(false);
        private AtomicBoolean insideHandleDiskFull = new AtomicBoolean(false);

        public GlobalExceptionHandler(Application application, ILogger logger, ILocalization localization)
        {
            this.application = application;
            this.logger = logger;
            this.localization = localization;

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            AppDomain.CurrentDomain.FirstChanceException += CurrentDomain_FirstChanceException;

            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            application.DispatcherUnhandledException += Application_DispatcherUnhandledException;
        }

        private void CurrentDomain_FirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
            if (insideFirstChanceExceptionHandler.CompareAndSet(false, true))
            {
                try
                {
                    // The callee is async void, so this try only covers the part that runs before
                    // its first await; later exceptions do not reach this catch.
                    HandleDiskFullException(e);   
                }
                catch
                {
                    return;
                }
                finally
                {
                    insideFirstChanceExceptionHandler.SetValue(false);
                }
            }
        }

        private async void HandleDiskFullException(FirstChanceExceptionEventArgs e)
        {
            var isDiskFull = false;
            switch (e.Exception)
            {
                case SQLiteException sqLiteException:
                {
                    // Only Full is treated as disk full; other SQLite I/O errors are left to the
                    // caller.
                    if (sqLiteException.ErrorCode == (int)SQLiteErrorCode.Full)
                    {
                        isDiskFull = true;
                    }
                    break;
                }
                    
                case IOException ioException:
                {
                    const int ERROR_DISK_FULL = 0x70;
                    const int ERROR_HANDLE_DISK_FULL = 0x27;

                    // The low 16 bits of an HResult carry the Win32 error code; for example
                    // 0x80070070 masks to 0x70, which matches ERROR_DISK_FULL.
                    var error = ioException.HResult & 0xFFFF;
                    if (error == ERROR_DISK_FULL || error == ERROR_HANDLE_DISK_FULL)
                    {
                        isDiskFull = true;
                    }
                    break;
                }
            }

            if (isDiskFull && insideHandleDiskFull.CompareAndSet(false, true))
            {
                // First-chance exceptions can be raised on any thread, so the dialog is shown
                // through the application's dispatcher.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    var owner = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();
                
                    new MessageBoxDialog
                    {
                        Title = localization.Localize("OSM_DiskFullDialogTitle"),
                        Text = localization.Localize("OSM_DiskFullDialogMessage"),
                        MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.Ok,
                        MessageBoxImage = QuareFen.Wpf.Dialogs.MessageBoxImage.Error,
                        Owner = owner
                    }.ShowDialog();
                    
                    // Exits once the user closes the dialog, using the disk-full code as the exit
                    // code.
                    Environment.Exit(0x70);
                    
                    insideHandleDiskFull.SetValue(false);
                });
            }
        }

        private void Application_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var type = e.Exception.GetType();
            // Exact type comparison: subclasses such as TaskCanceledException do not match and
            // stay unhandled. Every exception is still logged below.
            if (type == typeof(ObjectDisposedException) || type == typeof(OperationCanceledException))
            {
                e.Handled = true;
            }

            logger.LogException(e.Exception);
        }

        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            logger.LogException(e.Exception);
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject is typed as object and may hold something that is not an Exception;
            // that case is logged through its ToString text.
            if (e.ExceptionObject is Exception exception)
            {
                logger.LogException(exception);
            }
            else
            {
                logger.Log(LogType.Exception, e.ExceptionObject.ToString());
            }
        }
    }
}
