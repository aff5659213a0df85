/*
 * Runs the OAuth step of the account wizard. OnAuthorizeCommand, which Authorize also triggers,
 * builds localized success and error pages and starts an authentication request for the host
 * through IOAuthService. It publishes the authorization URL, and on success it fetches the user
 * data, stores AuthorizeResult and UserDataResult, and asks the wizard to move on.
 * AuthorizingInProgress disables the command while an attempt runs and is reset whatever the
 * outcome. Back cancels the current attempt through the CancellationTokenSource created for it.
 */
using GalaSoft.MvvmLight.CommandWpf;
using MiraLor.Localization;
using MiraLor.BrivoVia;
using GalreRex.Framework.Wpf.Validation;
using GalreRex.Mail.Common.DataTransfer;
using GalreRex.Mail.Common.Interfaces;
using GalreRex.Mail.Core.ServiceInterfaces;
using GalreRex.Mail.Wpf.Core;
using GalreRex.Mail.Wpf.Extensions;
using GalreRex.Mail.Wpf.Messages;
using GalreRex.OAuth2;
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Exception = System.Exception;
using ILogger = GalreRex.Framework.ILogger;

namespace GalreRex.Mail.Wpf.ViewModels.AccountSetup
{
    public class AccountWizardOAuthViewModel : AccountBaseViewModel<AccountWizardOAuthViewModel>
    {
        private IOAuthService oauthService;
        private bool authorizingInProgress;
        /// <summary>
        /// A new source is made for each attempt. It is null before the first one, which is why
        /// Back uses a null-conditional Cancel.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;
        private ILocalization localization;
        private MailHostData hostData;
        private OAuthResult authorizeResult;
        private AuthUserData userDataResult;
        private string authorizeUrl;
        private bool authenticated;
        private string displayName;
        private string emailAddress;

        public AccountWizardOAuthViewModel(IMessageBroker messageBroker, ILocalization localization,
            IDispatcher dispatcher,
            IMailHostDataService accountSetupService, IOAuthService oauthService, ILogger logger,
            MailHostData hostData, string email, IValidator validator,
            IAccountService accountService)
            : base(messageBroker, dispatcher, accountSetupService, logger, validator, accountService)
        {
            // ResetViewModel clears EmailAddress, so it must run before the passed email is
            // assigned, or the email would be wiped.
            ResetViewModel();
            EmailAddress = email;
            this.hostData = hostData;
            this.oauthService = oauthService;
            this.localization = localization;
            // The command can run only while no attempt is in progress, which stops a second
            // request from starting over the first.
            OnAuthorizeCommand = new RelayCommand(DoAuthorize,
                () => !AuthorizingInProgress
            );
        }

        /// <summary>
        /// This is async void, so every exception is caught inside; otherwise it would escape to
        /// the dispatcher unhandled.
        /// </summary>
        private async void DoAuthorize()
        {
            this.authorizingInProgress = true;
            this.cancellationTokenSource = new CancellationTokenSource();

            try
            {
                string responseTitle = localization.Localize(responseTitleLocalizationId);

                // Both pages share the localized title, and their strings are handed to the
                // request as the success and error bodies.
                string responseBody = new PageResponse(responseTitle,
                    localization.Localize(responseBodyLocalizationId)).GetResponse();

                string errorBody =
                    new PageResponse(responseTitle, localization.Localize(errorBodyLocalizationId)).GetResponse();

                // If there is no host data, no MailHost or no OAuth service, nothing is requested,
                // and the finally block still clears the in-progress state.
                if (hostData?.MailHost != null && oauthService != null)
                {
                    // The request is started but not awaited, so AuthorizeUrl can be filled in
                    // while it is still pending. Awaiting it first would leave the URL empty until
                    // the request finished.
                    var task = oauthService.SendAuthenticateRequest(hostData.MailHost,
                        responseBody, errorBody, this.cancellationTokenSource.Token);
                    AuthorizeUrl = await oauthService.GetCurrentAuthorizationUrl();

                    try
                    {
                        var result = await task;

                        // A null or unsuccessful result leaves the wizard on this step; the
                        // command is enabled again afterwards so the user can retry.
                        if (result != null && result.Success)
                        {
                            // UserDataResult is set before AuthorizeResult, so anything that
                            // reacts to the AuthorizeResult change already sees the matching user
                            // data.
                            UserDataResult = await oauthService.GetAuthPersonalData(hostData.MailHost, result.Token);
                            this.AuthorizeResult = result;

                            this.MessengerInstance.Send<AccountWizardChangeStepRequest>(
                                new AccountWizardChangeStepRequest()
                                {
                                    WizardStep = WizardView.OAuth,
                                    IsNext = true
                                }
                            );
                        }
                    }
                    catch (TaskCanceledException e)
                    {
                        // This is the path taken when Back cancels the token while the request is
                        // still waiting.
                        logger.LogException(e);
                    }
                    catch (HttpListenerException e)
                    {
                        logger.LogException(e);
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches any other failure, including errors from GetAuthPersonalData or the
                // localization lookups, and logs it.
                this.logger.LogException(ex);
            }
            finally
            {
                // Runs on every path, including success, cancellation and the skipped-request
                // case, and re-enables the command through the property so bindings are notified.
                this.AuthorizingInProgress = false;
            }
        }

        /// <summary>
        /// The setters here raise a change notification only when the value differs; for these
        /// reference types that is a reference comparison unless the type overloads the operator.
        /// </summary>
        public OAuthResult AuthorizeResult
        {
            get { return authorizeResult; }
            set
            {
                if (value != authorizeResult)
                {
                    authorizeResult = value;
                    RaisePropertyChanged(() => AuthorizeResult);
                }
            }
        }

        public AuthUserData UserDataResult
        {
            get { return userDataResult; }
            set
            {
                if (value != userDataResult)
                {
                    userDataResult = value;
                    RaisePropertyChanged(() => UserDataResult);
                }
            }
        }

        public string AuthorizeUrl
        {
            get { return authorizeUrl; }
            set
            {
                if (value != authorizeUrl)
                {
                    authorizeUrl = value;
                    RaisePropertyChanged(() => AuthorizeUrl);
                }
            }
        }

        public bool AuthorizingInProgress
        {
            get { return authorizingInProgress; }
            set
            {
                if (value != authorizingInProgress)
                {
                    authorizingInProgress = value;
                    RaisePropertyChanged(() => AuthorizingInProgress);
                }
            }
        }

        public RelayCommand OnAuthorizeCommand { get; set; }

        protected override WizardView GetWizardViewStep()
        {
            return WizardView.OAuth;
        }

        public bool Authenticated
        {
            get { return authenticated; }
            set
            {
                if (value != authenticated)
                {
                    authenticated = value;
                    RaisePropertyChanged(() => Authenticated);
                }
            }
        }

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                if (value != displayName)
                {
                    displayName = value;
                    RaisePropertyChanged(() => DisplayName);
                }
            }
        }

        public string EmailAddress
        {
            get { return emailAddress; }
            set
            {
                if (value != emailAddress)
                {
                    emailAddress = value;
                    RaisePropertyChanged(() => EmailAddress);
                }
            }
        }

        /// <summary>
        /// The base Back runs first, then any pending request is cancelled, which ends the await in
        /// DoAuthorize with TaskCanceledException.
        /// </summary>
        public override void Back()
        {
            base.Back();
            cancellationTokenSource?.Cancel();
        }

        private void ResetViewModel()
        {
            DisplayName = string.Empty;
            EmailAddress = string.Empty;
        }

        public void Authorize()
        {
            // Passes a null parameter, because DoAuthorize takes none.
            OnAuthorizeCommand?.Execute(null);
        }

        /// <summary>
        /// These resource keys are looked up through ILocalization to build the response pages in
        /// DoAuthorize.
        /// </summary>
        private const string responseTitleLocalizationId = "GoogleAuthResponseTitle";
        private const string responseBodyLocalizationId = "GoogleAuthResponseBody";
        private const string errorBodyLocalizationId = "GoogleAuthErrorBody";
    }
}
