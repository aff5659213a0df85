/*
 * Provides a shared base for the import wizard pages: Back and Next commands, a loading wrapper
 * that runs work on the dispatcher, and a retry loop that turns file I/O errors into dialogs.
 * Subclasses override NextExecuted, CanGoBack and NextCommandCanExecute to change what the
 * commands do and when they are enabled. OnClosing sets IsClosed. HandleFileErrorsAsync checks
 * that flag first, so a page whose window is closing starts no further file work. The two public
 * interaction requests are raised only by HandleFileErrorsAsync.
 */
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Framework.Wpf.Wizard.Services;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.App.ImportWizard.Interfaces;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.EventArguments;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Prism.Commands;
using System;
using System.IO;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.App.ImportWizard.ViewModels.Pages.Base
{
    public abstract class ImportWizardPageViewModel :
        WizardPage<ImportWizardPage, ImportWizardContext>,
        ICloseNotifiable
    {
        protected readonly ILogger logger;
        protected readonly ILocalizationService localization;

        private readonly IDispatcher dispatcher;

        public InteractionRequest<Notification, MessageBoxResult> FileNotFoundErrorInteraction { get; } = new InteractionRequest<Notification, MessageBoxResult>();
        public InteractionRequest<Notification, RetryDialogResult> FileInUseErrorInteraction { get; } = new InteractionRequest<Notification, RetryDialogResult>();

        protected ImportWizardPageViewModel(
            IWizardPageRouter<ImportWizardPage> router,
            ImportWizardContext context,
            ILogger logger,
            ILocalizationService localization,
            IDispatcher dispatcher) : base(router, context)
        {
            this.logger = logger;
            this.localization = localization;
            this.dispatcher = dispatcher;
            BackCommand = new DelegateCommand(() => Back(), CanGoBack);
            // Next runs fire-and-forget through Forget with the logger, so the command returns
            // before NextExecuted finishes.
            NextCommand = new DelegateCommand(() => NextExecuted().Forget(logger), NextCommandCanExecute);
        }

        public DelegateCommand BackCommand { get; }

        public DelegateCommand NextCommand { get; }

        protected virtual Task NextExecuted()
        {
            return Next();
        }

        protected virtual bool CanGoBack()
        {
            return true;
        }

        protected virtual bool NextCommandCanExecute()
        {
            return true;
        }

        protected bool IsClosed { get; private set; }

        public void OnClosing(WindowClosingEventArgs eventArgs)
        {
            IsClosed = true;
        }

        protected internal override Task PageShownAsync(ImportWizardContext context)
        {
            return Task.CompletedTask;
        }

        protected override async Task LoadingOperationAsync(Func<Task> operation)
        {
            // The task returned by the dispatcher is discarded, so this source is what the caller
            // awaits. It completes only after the async lambda, including the awaited operation,
            // has finished. It also carries the operation's exception back to this method.
            TaskCompletionSource<int> tcs = new();

            IsLoading = true;

            try
            {
                // The operation is queued on the dispatcher with the ContextIdle priority value
                // rather than being run directly here.
                dispatcher.InvokeAsync(
                    async () =>
                    {
                        try
                        {
                            await operation();
                            tcs.TrySetResult(1);
                        }
                        catch (Exception ex)
                        {
                            tcs.SetException(ex);
                        }
                    },
                    Organizer.Common.Enums.DispatcherPriority.ContextIdle).Forget(logger);

                await tcs.Task;
            }
            finally
            {
                // The flag is cleared in the finally so that a failing operation still ends the
                // loading state.
                IsLoading = false;
            }
        }

        /// <summary>
        /// Runs the action and turns I/O failures into dialogs; it does nothing at all once the
        /// page is closed. Only a file-in-use error answered with Retry runs the action again. A
        /// missing file shows its dialog and ends. Any other IOException ends without a dialog and
        /// is not rethrown. Non-I/O exceptions pass to the caller.
        /// </summary>
        protected async Task HandleFileErrorsAsync(ImportWizardContext context, Func<Task> action)
        {
            if (!IsClosed)
            {
                bool retry;
                do
                {
                    // Reset on every pass, so the loop stops unless this attempt ends with a Retry
                    // answer.
                    retry = false;
                    try
                    {
                        await action();
                    }
                    catch (IOException ex)
                    {
                        if (ex is FileNotFoundException)
                        {
                            Notification notification = new(
                                OfficeStrings.OSM_ImportWizard_FileNotFoundErrorDialogTitle,
                                string.Format(
                                    OfficeStrings.OSM_ImportWizard_FileNotFoundErrorDialogMessage));

                            await FileNotFoundErrorInteraction.RaiseAsync(notification);
                        }
                        else
                        {
                            const int fileInUse = 32;
                            // The low 16 bits of HResult hold the Win32 error code. For example,
                            // 0x80070020 masks to 0x20, which is 32, the value named fileInUse
                            // here.
                            if ((ex.HResult & 0xFFFF) == fileInUse)
                            {
                                Notification notification = new(
                                    OfficeStrings.OSM_ImportWizard_FileInUseErrorDialogTitle,
                                    string.Format(
                                        OfficeStrings.OSM_ImportWizard_FileInUseErrorDialogMessage,
                                        context.SelectedFileName));

                                retry = await FileInUseErrorInteraction.RaiseAsync(notification) == RetryDialogResult.Retry;
                            }
                        }
                    }
                }
                while (retry);
            }
        }
    }
}
