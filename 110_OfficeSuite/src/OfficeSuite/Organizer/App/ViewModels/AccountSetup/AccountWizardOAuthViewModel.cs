/*
 * Drives the OAuth sign-in page of the account wizard. One command starts an authorization through
 * IOAuthService, shows the URL the user must open and waits for the result. On success it fetches
 * the user's profile and asks the wizard to move on. The command is disabled while
 * AuthorizingInProgress is true, and Back uses the cancellation source created for each attempt to
 * abandon a pending wait. Results land in bindable properties that the view and later steps read,
 * failures are logged rather than rethrown, and the in-progress flag is cleared on every path.
 */
namespace OfficeSuite.Organizer.App.ViewModels.AccountSetup
{
    using System;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    using GalaSoft.MvvmLight.CommandWpf;

    using MiraLor.Localization;
    using MiraLor.BrivoVia;

    using OfficeSuite.Framework;
    using OfficeSuite.Framework.Wpf.Validation;
    using OfficeSuite.Mail.Common.DataTransfer;
    using OfficeSuite.Mail.Core.ServiceInterfaces;
    using OfficeSuite.OAuth2;
    using OfficeSuite.Organizer.App.Messages;
    using OfficeSuite.Organizer.Common.Interfaces;
    using OfficeSuite.Organizer.Shell.Setup;
    using OfficeSuite.Organizer.Wpf.Core;
    using OfficeSuite.Organizer.Wpf.Extensions;

    public class AccountWizardOAuthViewModel : AccountBaseViewModel<AccountWizardOAuthViewModel>
    {
        #region Fields

        /// <summary>
        /// Runs the authorization round trip; if it is null, DoAuthorize does nothing beyond
        /// resetting the in-progress flag.
        /// </summary>
        private IOAuthService oauthService;
        private bool authorizingInProgress;
        /// <summary>
        /// Replaced on each authorization attempt, and Back cancels whichever one is current. It
        /// stays null until the first attempt.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private readonly ILocalization localization;

        /// <summary>
        /// Its MailHost selects what the OAuth service authenticates against and is needed again to
        /// fetch personal data; without it no request is made.
        /// </summary>
        private readonly MailHostData hostData;

        /// <summary>
        /// Resource keys looked up through localization to build the texts handed to the OAuth
        /// service. The title key is shared by the success and error texts.
        /// </summary>
        private const string responseTitleLocalizationId = "GoogleAuthResponseTitle";
        private const string responseBodyLocalizationId = "GoogleAuthResponseBody";
        private const string errorBodyLocalizationId = "GoogleAuthErrorBody";

        #endregion

        #region ctor

        public AccountWizardOAuthViewModel(IMessageBroker messageBroker, ILocalization localization, IDispatcher dispatcher, IAccountHostDataProvider accountHostDataProvider,
            IOAuthService oauthService, ILogger logger, MailHostData hostData, string email, IValidator validator, IAccountService accountService)
            : base(messageBroker, dispatcher, accountHostDataProvider, logger, validator, accountService)
        {
            this.ResetViewModel();

            this.EmailAddress = email;
            this.hostData = hostData;
            this.oauthService = oauthService;
            this.localization = localization;

            // CanExecute reads AuthorizingInProgress, so the command reports itself unavailable
            // while an attempt runs.
            this.OnAuthorizeCommand = new RelayCommand(this.DoAuthorize, () => !this.AuthorizingInProgress);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Declared async void because it is a command handler. The outer catch and the finally
        /// keep exceptions from escaping and always release the in-progress flag.
        /// </summary>
        private async void DoAuthorize()
        {
            // Written to the field directly, so no PropertyChanged is raised here; the reset in
            // finally goes through the property and does notify.
            this.authorizingInProgress = true;
            this.cancellationTokenSource = new CancellationTokenSource();

            try
            {
                // The success and error texts are built before the request and passed to the
                // service as plain strings.
                var responseObject = new PageResponse(this.localization.Localize(responseTitleLocalizationId), this.localization.Localize(responseBodyLocalizationId));
                var responseString = responseObject.GetResponse();

                var errorResponseObject = new PageResponse(this.localization.Localize(responseTitleLocalizationId), this.localization.Localize(errorBodyLocalizationId));
                var errorResponseString = errorResponseObject.GetResponse();

                if (this.hostData?.MailHost != null && this.oauthService != null)
                {
                    // The request task is started but not awaited yet, so the authorization URL
                    // read next can be shown while authentication is still pending. Awaiting it
                    // first would delay AuthorizeUrl until the whole sign-in had finished.
                    var result = this.oauthService.SendAuthenticateRequest(this.hostData.MailHost,
                        responseString, errorResponseString,
                        this.cancellationTokenSource.Token);

                    this.AuthorizeUrl = await this.oauthService.GetCurrentAuthorizationUrl();

                    try
                    {
                        // Cancellation from Back surfaces here as TaskCanceledException, and
                        // listener failures as HttpListenerException. Both are logged, and the
                        // method ends without changing step.
                        var oAuthResult = await result;

                        // A null or unsuccessful result leaves every result property untouched and
                        // keeps the wizard on this page.
                        if (oAuthResult != null && oAuthResult.Success)
                        {
                            // Personal data is fetched with the returned token before
                            // AuthorizeResult is set, so anything observing AuthorizeResult finds
                            // UserDataResult already filled.
                            this.UserDataResult = await this.oauthService.GetAuthPersonalData(this.hostData.MailHost, oAuthResult.Token);
                            this.AuthorizeResult = oAuthResult;

                            // The request names this view model's own step, the value
                            // GetWizardViewStep returns, with IsNext set.
                            this.MessengerInstance.Send(new AccountWizardChangeStepRequest { WizardStep = WizardView.Gmail, IsNext = true });
                        }
                    }
                    catch (TaskCanceledException e)
                    {
                        this.logger.LogException(e);
                    }
                    catch (HttpListenerException e)
                    {
                        this.logger.LogException(e);
                    }
                }
            }
            catch (Exception exception)
            {
                // Catches everything else, including failures from PageResponse or
                // GetCurrentAuthorizationUrl, and only logs it.
                this.logger.LogException(exception);
            }
            finally
            {
                this.AuthorizingInProgress = false;
            }
        }

        #endregion

        #region Public properties

        public OAuthResult AuthorizeResult
        {
            get => this.authorizeResult;
            set
            {
                if (value != this.authorizeResult)
                {
                    this.authorizeResult = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public AuthUserData UserDataResult
        {
            get => this.userDataResult;
            set
            {
                if (value != this.userDataResult)
                {
                    this.userDataResult = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string AuthorizeUrl
        {
            get => this.authorizeUrl;
            set
            {
                if (value != this.authorizeUrl)
                {
                    this.authorizeUrl = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public bool AuthorizingInProgress
        {
            get => this.authorizingInProgress;
            set
            {
                if (value != this.authorizingInProgress)
                {
                    this.authorizingInProgress = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public RelayCommand OnAuthorizeCommand { get; set; }

        #endregion

        protected override WizardView GetWizardViewStep() => WizardView.Gmail;

        #region Properties

        private OAuthResult authorizeResult;
        private AuthUserData userDataResult;
        private string authorizeUrl;
        private bool authenticated;
        private string displayName;
        private string emailAddress;

        public bool Authenticated
        {
            get => this.authenticated;
            set
            {
                if (value != this.authenticated)
                {
                    this.authenticated = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string DisplayName
        {
            get => this.displayName;
            set
            {
                if (value != this.displayName)
                {
                    this.displayName = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        public string EmailAddress
        {
            get => this.emailAddress;
            set
            {
                if (value != this.emailAddress)
                {
                    this.emailAddress = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        #endregion

        /// <summary>
        /// The base step change runs first, then any pending authorization wait is cancelled.
        /// Before the first attempt the source is null, so nothing is cancelled.
        /// </summary>
        public override void Back()
        {
            base.Back();

            this.cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Called from the constructor before the email is assigned, so the passed address replaces
        /// the empty value.
        /// </summary>
        private void ResetViewModel()
        {
            this.DisplayName = string.Empty;
            this.EmailAddress = string.Empty;
        }

        #region Public methods

        /// <summary>
        /// Lets code outside the view trigger the same path as the bound command.
        /// </summary>
        public void Authorize()
        {
            this.OnAuthorizeCommand?.Execute(null);
        }

        #endregion
    }
}
