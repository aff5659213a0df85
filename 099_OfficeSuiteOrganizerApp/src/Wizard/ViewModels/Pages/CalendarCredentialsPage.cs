/*
 * Wizard page view model for entering calendar credentials (and a server address when the calendar
 * server is unknown), or for skipping calendar setup. PageShownAsync resets the skip choice and
 * prefills the fields from the AccountWizardContext. OnTransitioningToNextPageAsync either records
 * the skip or copies the username and password into the context and runs TryAuthenticate.
 * SkipCommand sets the skip flag, cancels a running test and advances. The skip flag disables the
 * three required-field rules and re-validates them whenever it changes, and the tokenSource field
 * lets skipping or going back cancel a test in progress.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages
{
    public class CalendarCredentialsPage : AccountPageViewModel, IDisposable
    {
        public CalendarCredentialsPage(IWizardPageRouter<AccountWizardPage> router, AccountWizardContext context,
            ILogger logger, ILocalizationService localizationService, IAccountWizardConnectionTester accountWizardConnectionTester, ILocalizationService localization, 
            IDispatcher dispatcher, IHelpService helpService) : base(router, context, logger, localization, dispatcher, helpService)
        {
            this.localizationService = localizationService;
            this.accountWizardConnectionTester = accountWizardConnectionTester;

            // All three fields share one rule, so skipping clears their errors together.
            ValidationRules[nameof(Username)] = ValidateNonEmptyStringUnlessSkippingPage;
            ValidationRules[nameof(Password)] = ValidateNonEmptyStringUnlessSkippingPage;
            ValidationRules[nameof(ServerUrl)] = ValidateNonEmptyStringUnlessSkippingPage;

            RunValidation = false;

            SkipCommand = new DelegateCommand(() => SkipExecuted().Forget(logger));
        }

        /// <summary>
        /// The flag is set first, so the required-field errors are cleared before Next runs; any
        /// running authentication test is cancelled.
        /// </summary>
        private Task SkipExecuted()
        {
            SkipCalendarAccount = true;
            tokenSource?.Cancel();

            return Next();
        }

        /// <summary>
        /// Yields FieldRequired for a null, non-string or empty value unless the user is skipping;
        /// when skipping, it yields nothing.
        /// </summary>
        private IEnumerable<ValidationResult> ValidateNonEmptyStringUnlessSkippingPage(object value)
        {
            if (!SkipCalendarAccount)
            {
                if (value is not string str || string.IsNullOrEmpty(str))
                {
                    yield return new ValidationResult(OfficeStrings.FieldRequired);
                }
            }
        }

        public string Username
        {
            get => username;
            set => ValidateAndSet(ref username, value);
        }

        public string Password
        {
            get => password;
            set => ValidateAndSet(ref password, value);
        }

        public string ServerUrl
        {
            get => serverUrl;
            set => ValidateAndSet(ref serverUrl, value);
        }

        public ICommand SkipCommand { get; }

        /// <summary>
        /// The setter re-runs validation of all three fields, even when the value does not change,
        /// so the error state follows the skip choice at once.
        /// </summary>
        private bool SkipCalendarAccount
        {
            get => skipCalendarAccount;
            set
            {
                skipCalendarAccount = value;

                Validate(nameof(Username));
                Validate(nameof(Password));
                Validate(nameof(ServerUrl));
            }
        }

        public bool IsKnownCalendarServer
        {
            get => isKnownCalendarServer;
            set => SetProperty(ref isKnownCalendarServer, value);
        }

        /// <summary>
        /// A known server uses the context's host data; otherwise CalDav host data is built from
        /// ServerUrl, requiring credentials and allowing folder manipulation. A cancelled test
        /// returns false. An authentication error goes to its handler without looping, while other
        /// failures let HandleCalendarConnectionErrorAsync decide whether to test again. On
        /// success, the host data that worked is stored in the context.
        /// </summary>
        private async Task<bool> TryAuthenticate(AccountWizardContext context)
        {
            var success = false;

            bool retry;
            do
            {
                retry = false;

                using (tokenSource = new CancellationTokenSource())
                {
                    var hostData = context.CalendarHostData;
                    if (!IsKnownCalendarServer)
                    {
                        hostData = new()
                        {
                            CalendarHost = ServerUrl, RequiresCredentials = true, SupportsFolderManipulation = true, ServerType = OfficeSuite.Calendar.Common.Enums.CalendarAccountType.CalDav
                        };
                    }

                    var result = await LoadingOperationAsync(() =>
                        accountWizardConnectionTester.TestCalendarAuthentication(hostData,
                            context.CalendarPersonalData.UserName, context.CalendarPersonalData.Password, tokenSource.Token));

                    if (tokenSource.IsCancellationRequested)
                    {
                        success = false;
                    }
                    else if (!result.IsSuccessful)
                    {
                        if (result.IsAuthenticationError)
                        {
                            await HandleAuthenticationErrorAsync(context);
                        }
                        else
                        {
                            retry = await HandleCalendarConnectionErrorAsync(context, result);
                            
                            // Reads context.IsKnownServer, not IsKnownCalendarServer, and records
                            // the attempted address after each non-authentication failure.
                            if (!context.IsKnownServer)
                            {
                                context.AttemptedCalDavServerUrl = ServerUrl;
                            }
                        }

                        success = false;
                    }
                    else
                    {
                        success = true;
                        context.CalendarPersonalData.CalendarAuthenticationSuccessful = true;
                        context.CalendarHostData = hostData;
                    }
                    
                    // Lets later cancel calls find null instead of a disposed source; the using
                    // statement still disposes the instance it created.
                    tokenSource = null;
                }
            } while (retry);

            return success;
        }

        /// <summary>
        /// Skipping clears the calendar host data and succeeds. Otherwise credentials are tested
        /// when the context has host data or the server is unknown. Only when the context has no
        /// host data and IsKnownCalendarServer is true does the page advance without a test.
        /// </summary>
        protected override async Task<bool> OnTransitioningToNextPageAsync(AccountWizardContext context)
        {
            var authenticated = true;

            context.SkipCalendarAccount = SkipCalendarAccount;

            if (SkipCalendarAccount)
            {
                context.CalendarHostData = null;
            }
            else if (context.CalendarHostData is not null || !IsKnownCalendarServer)
            {
                context.CalendarPersonalData.UserName = Username;
                context.CalendarPersonalData.Password = Password;

                authenticated = await TryAuthenticate(context);
            }

            return authenticated;
        }
        
        /// <summary>
        /// Clears AddExplicitCalendarAccount and cancels any test in progress before the base
        /// handles the backward move.
        /// </summary>
        protected internal override void OnTransitioningToPreviousPage(AccountWizardContext context)
        {
            context.AddExplicitCalendarAccount = false;
            tokenSource?.Cancel();
            base.OnTransitioningToPreviousPage(context);
        }

        /// <summary>
        /// Every target page is allowed; the checks happen in OnTransitioningToNextPageAsync.
        /// </summary>
        protected override Task<bool> TryTransitionToPageAsync(AccountWizardContext context, AccountWizardPage next) => Task.FromResult(true);

        protected internal override Task PageShownAsync(AccountWizardContext context)
        {
            // Resetting the skip flag first makes the rules active again before the fields are
            // refilled.
            SkipCalendarAccount = false;
            // Keeps only the part before '@', so user@host prefills user; a null username stays
            // null.
            Username = context.CalendarPersonalData.UserName?.Split('@')[0];
            ServerUrl = context.CalendarHostData?.CalendarHost;
            IsKnownCalendarServer = context.CalendarHostData is not null;

            return base.PageShownAsync(context);
        }

        #region IDisposable

        private readonly ILocalizationService localizationService;
        private readonly IAccountWizardConnectionTester accountWizardConnectionTester;
        private CancellationTokenSource tokenSource;
        private bool disposedValue;
        private string username;
        private string password;
        private string serverUrl;
        private bool skipCalendarAccount;
        private bool isKnownCalendarServer;

        /// <summary>
        /// disposedValue makes repeated calls do nothing; only the cancellation source is released,
        /// and only when called with disposing true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    tokenSource?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion
    }
}
