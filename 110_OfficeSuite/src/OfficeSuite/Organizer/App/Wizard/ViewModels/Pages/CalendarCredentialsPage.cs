/*
 * Collects the calendar username and password for the account in the shared AccountWizardContext,
 * or lets the user skip the calendar. PageShownAsync fills the fields from the context and turns
 * skipping off. OnTransitioningToNextPageAsync either removes the calendar host from the context
 * or stores the entered credentials and tests them through TryAuthenticate. The tokenSource field
 * holds the running test's cancellation source, so skipping, going back or disposing can cancel
 * it.
 */
using MiraLor;
using MiraLor.Extensions;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Prism.Commands;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.Wpf.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QuareFen;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages
{
    public class CalendarCredentialsPage : AccountPageViewModel, IDisposable
    {
        private readonly ILocalizationService localizationService;
        private readonly IAccountWizardConnectionTester accountWizardConnectionTester;
        private CancellationTokenSource tokenSource;
        private bool disposedValue;
        private string username;
        private string password;
        private bool skipCalendarAccount;

        public CalendarCredentialsPage(
            IWizardPageRouter<AccountWizardPage> router,
            AccountWizardContext context,
            ILogger logger,
            ILocalizationService localizationService,
            IAccountWizardConnectionTester accountWizardConnectionTester,
            ILocalizationService localization,
            IDispatcher dispatcher,
            IHelpService helpService)
        : base(router, context, logger, localization, dispatcher, helpService)
        {
            this.localizationService = localizationService;
            this.accountWizardConnectionTester = accountWizardConnectionTester;
            // Both fields are required unless the user is skipping the calendar.
            ValidationRules[nameof(Username)] = ValidateNonEmptyStringUnlessSkippingPage;
            ValidationRules[nameof(Password)] = ValidateNonEmptyStringUnlessSkippingPage;

            RunValidation = false;

            SkipCommand = new DelegateCommand(() => { SkipExecuted().Forget(logger); });
        }

        private Task SkipExecuted()
        {
            // Setting the flag first validates both fields again, so their required errors clear
            // before Next is called. The cancel makes a pending TryAuthenticate ignore its result
            // and return false.
            SkipCalendarAccount = true;
            tokenSource?.Cancel();
            return Next();
        }

        private IEnumerable<ValidationResult> ValidateNonEmptyStringUnlessSkippingPage(object value)
        {
            string stringValue = value as string;
            if (!SkipCalendarAccount && (stringValue == null || string.IsNullOrEmpty(stringValue)))
            {
                yield return localizationService.CreateValidationError("FieldRequired");
            }
        }

        public string Username
        {
            get { return username; }
            set { ValidateAndSet(ref username, value); }
        }

        public string Password
        {
            get { return password; }
            set { ValidateAndSet(ref password, value); }
        }


        public ICommand SkipCommand { get; }

        /// <summary>
        /// Private and set without change notification; its setter validates both fields again
        /// because their rule reads this flag.
        /// </summary>
        private bool SkipCalendarAccount
        {
            get { return skipCalendarAccount; }
            set
            {
                skipCalendarAccount = value;
                Validate(nameof(Username));
                Validate(nameof(Password));
            }
        }

        /// <summary>
        /// Tests the calendar login stored in the context, with a new cancellation source on each
        /// pass. Success sets CalendarAuthenticationSuccessful. An authentication error goes to
        /// HandleAuthenticationErrorAsync and ends with false, while other failures retry whenever
        /// HandleCalendarConnectionErrorAsync returns true. A cancelled test returns false.
        /// </summary>
        private async Task<bool> TryAuthenticate(AccountWizardContext context)
        {
            bool successful = false;
            bool retry = false;
            do
            {
                retry = false;

                using (tokenSource = new CancellationTokenSource())
                {
                    var result = await LoadingOperationAsync(() => accountWizardConnectionTester.TestCalendarAuthentication(context.CalendarHostData, context.CalendarPersonalData.UserName, context.CalendarPersonalData.Password, tokenSource.Token));

                    if (!tokenSource.IsCancellationRequested)
                    {
                        if (!result.IsSuccessful)
                        {
                            if (result.IsAuthenticationError)
                            {
                                await HandleAuthenticationErrorAsync(context);
                            }
                            else
                            {
                                retry = await HandleCalendarConnectionErrorAsync(context, result);
                            }
                        }
                        else
                        {
                            successful = true;
                            context.CalendarPersonalData.CalendarAuthenticationSuccessful = true;
                        }
                    }
                }
                tokenSource = null;
            } while (retry);
            return successful;
        }

        protected override async Task<bool> OnTransitioningToNextPageAsync(AccountWizardContext context)
        {
            bool canTransition = true;
            // Skipping removes CalendarHostData from the context and always allows the transition.
            if (SkipCalendarAccount)
            {
                context.CalendarHostData = null;
            }
            else if (context.CalendarHostData != null)
            {
                // Without host data there is nothing to test and the page lets the transition
                // pass; otherwise the entered values replace the context's before the test.
                context.CalendarPersonalData.UserName = Username;
                context.CalendarPersonalData.Password = Password;

                canTransition = await TryAuthenticate(context);
            }
            return canTransition;
        }

        protected override void OnTransitioningToPreviousPage(AccountWizardContext context)
        {
            // Cancels a running test so that TryAuthenticate ignores its result.
            tokenSource?.Cancel();
            base.OnTransitioningToPreviousPage(context);
        }

        /// <summary>
        /// All checking happens in OnTransitioningToNextPageAsync, so a move to any page is allowed
        /// here.
        /// </summary>
        protected override Task<bool> TryTransitionToPageAsync(AccountWizardContext context, AccountWizardPage next)
            => Task.FromResult(true);

        protected override Task PageShownAsync(AccountWizardContext context)
        {
            // Each visit starts with skipping off, which validates both fields again before they
            // are reloaded.
            SkipCalendarAccount = false;
            // Only the part before '@' is shown, so name@host becomes name; a null user name stays
            // null.
            Username = context.CalendarPersonalData.UserName?.Split('@')[0];
            Password = context.CalendarPersonalData.Password;
            return base.PageShownAsync(context);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Disposes any cancellation source still held by a running test.
                    tokenSource?.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
