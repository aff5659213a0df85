/*
 * Adds app-specific handling to the base handler's hooks for first-chance, dispatcher,
 * task-scheduler and app-domain exceptions. Each first-chance exception is checked for a SQLite
 * full-database code or an IOException disk-full code. On a match, a modal error dialog is shown
 * on the UI thread and the process exits with code 112. Unhandled dispatcher exceptions of a few
 * listed kinds are marked handled, and everything reaching the other unhandled-exception hooks is
 * logged. Two atomic flags keep the first-chance check from re-entering itself and let at most one
 * disk-full dialog open.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.ExceptionHandler;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.BrivoVia.Exceptions;
using OfficeSuite.Organizer.App.Windows;
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace OfficeSuite.Organizer.Wpf.Core
{
    public class GlobalExceptionHandler : ExceptionHandlerBase
    {
        private const int SqliteFull = 13;
        private const int ErrorHandleDiskFull = 39;
        private const int ErrorDiskFull = 112;

        private readonly Application application;
        private readonly OfficeSuite.Framework.ILogger logger;

        private AtomicBoolean insideFirstChanceExceptionHandler = new AtomicBoolean(false);
        private AtomicBoolean insideHandleDiskFull = new AtomicBoolean(false);

        public GlobalExceptionHandler(Application application, OfficeSuite.Framework.ILogger logger) : base(application)
        {
            this.application = application;
            this.logger = logger;
        }

        protected override void CurrentDomainFirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
            // CompareAndSet lets the check run only for a caller that finds the flag false, so
            // exceptions raised while it runs, on this or another thread, skip it instead of
            // recursing.
            if (insideFirstChanceExceptionHandler.CompareAndSet(false, true))
            {
                try
                {
                    HandleDiskFullException(e);
                }
                catch
                {
                }
                finally
                {
                    // Cleared in finally so later first-chance exceptions are checked again, even
                    // if the check threw.
                    insideFirstChanceExceptionHandler.SetValue(false);
                }
            }
        }

        private async void HandleDiskFullException(FirstChanceExceptionEventArgs e)
        {
            bool diskFull = false;

            // SQLiteException errors: https://www.sqlite.org/rescode.html
            if (e.Exception is SQLiteException sqliteException)
            {
                if (sqliteException.ErrorCode == SqliteFull)
                {
                    diskFull = true;
                }
            }
            if (e.Exception is IOException ioException)
            {
                // Keeps the low 16 bits of HResult; for example, an HResult whose low word is 112
                // gives 112 and counts as disk full.
                int userErrorCode = ioException.HResult & 0xFFFF;

                switch (userErrorCode)
                {
                    case ErrorHandleDiskFull:
                    case ErrorDiskFull:
                        diskFull = true;
                        break;
                }
            }

            // Only the first disk-full detection gets past this flag, so repeated failures do not
            // stack dialogs.
            if (diskFull && insideHandleDiskFull.CompareAndSet(false, true))
            {
                // The dialog has to run on the UI thread, while first-chance exceptions can occur
                // on any thread.
                await Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    // Null if no MainWindow is open, which leaves the dialog without an owner.
                    MainWindow mainWindow = Application.Current.Windows.OfType<MainWindow>().FirstOrDefault();

                    new MessageBoxDialog2
                    {
                        Title = OfficeStrings.OSM_DiskFullDialogTitle,
                        Text = OfficeStrings.OSM_DiskFullDialogMessage,
                        MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.OK,
                        MessageBoxImage = QuareFen.Wpf.Dialogs.MessageBoxImage.Error,
                        Owner = mainWindow
                    }
                    .ShowDialog();

                    Environment.Exit(ErrorDiskFull);

                    insideHandleDiskFull.SetValue(false);
                });
            }
        }

        protected override void ApplicationDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Type exceptionType = e.Exception.GetType();

            // ObjectDisposedException, OperationCanceledException and WebException match exact
            // types only, so subclasses are not marked handled, while BrivoViaException also
            // matches subclasses.
            if (exceptionType == typeof(ObjectDisposedException) ||
                exceptionType == typeof(OperationCanceledException) ||
                e.Exception is BrivoViaException ||
                exceptionType == typeof(WebException))
            {
                e.Handled = true;
            }

            // Logged whether or not it was marked handled above.
            logger.LogError(e.Exception);
        }

        protected override void TaskSchedulerUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            logger.LogError(e.Exception);
        }

        protected override void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {

            // ExceptionObject is typed as object, so a value that is not an Exception is logged
            // through its ToString text.
            if (e.ExceptionObject is Exception exception)
            {
                logger.LogError(exception);
            }
            else
            {
                logger.LogError(e.ExceptionObject.ToString());
            }
        }
    }
}
