/*
 * Runs the OAuth step of an account wizard page. When the page is shown, it authorizes with the
 * provider chosen earlier, fetches the user's identity with the issued token, and tests mail login
 * with that token. For some providers it also tests calendar and contacts, or passes their setup
 * to provider-specific context services. On failure the user can retry, open help or be sent back.
 * On success the page advances, and the transition copies the token and identity into the shared
 * wizard context, so the results must exist before navigation.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Contacts.Common.DataTransfer;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Core;
using OfficeSuite.Calendar.Common.DataTransfer;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.OAuth2;
using OfficeSuite.Organizer.App.Wizard.Dialogs;
using OfficeSuite.Organizer.App.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using IDispatcher = OfficeSuite.Organizer.Common.Interfaces.IDispatcher;
using ILogger = OfficeSuite.Framework.ILogger;

namespace OfficeSuite.Organizer.App.Wizard.ViewModels.Pages;

public class OAuthSetupPage: AccountPageViewModel, IDisposable
{
    private readonly IOAuthService oauthService;
    private readonly ILocalizationService localization;
    private readonly IAccountWizardConnectionTester accountWizardConnectionTester;
    private readonly IExchangeAccountWizardContextService exchangeAccountWizardContextService;
    private readonly IReturnToApp backToAppProtocolService;
    private readonly IGraphAccountWizardContextService graphAccountWizardContextService;
    /// <summary>
    /// Holds the source for whichever connection test is running. Each test method creates it and
    /// sets it back to null afterwards, so it is null between tests and the cancel calls use the
    /// null-conditional operator.
    /// </summary>
    private CancellationTokenSource tokenSource;
    /// <summary>
    /// Makes Dispose idempotent, so a second call does nothing.
    /// </summary>
    private bool disposedValue;

    public InteractionRequest<Notification> ActivateInteraction { get; } = 
        new InteractionRequest<Notification>();

    public OAuthSetupPage(
        IWizardPageRouter<AccountWizardPage> router,
        AccountWizardContext context,
        IOAuthService oauthService,
        ILogger logger,
        ILocalizationService localization,
        IDispatcher dispatcher,
        IHelpService helpService,
        IAccountWizardConnectionTester accountWizardConnectionTester,
        IExchangeAccountWizardContextService exchangeAccountWizardContextService,
        IReturnToApp backToAppProtocolService,
        IGraphAccountWizardContextService graphAccountWizardContextService)
        : base(router, context, logger, localization, dispatcher, helpService)
    {
        this.oauthService = oauthService;
        this.localization = localization;
        this.accountWizardConnectionTester = accountWizardConnectionTester;
        this.exchangeAccountWizardContextService = exchangeAccountWizardContextService;
        this.backToAppProtocolService = backToAppProtocolService;
        this.graphAccountWizardContextService = graphAccountWizardContextService;
    }

    /// <summary>
    /// Set at the start of each attempt in PageShownAsync and cleared in its finally block. While
    /// it is true, a repeated PageShownAsync skips the whole flow and
    /// OnTransitioningToNextPageAsync refuses to advance.
    /// </summary>
    private bool authorizingInProgress;

    private OAuthResult authorizeResult;
    public OAuthResult AuthorizeResult
    {
        get => authorizeResult;
        set
        {
            // Raises PropertyChanged only when the new value differs by the != operator, so
            // assigning the same value again notifies nothing.
            if (value != authorizeResult)
            {
                authorizeResult = value;
                RaisePropertyChanged(nameof(AuthorizeResult));
            }
        }
    }
    
    private AuthUserData userDataResult;
    public AuthUserData UserDataResult
    {
        get => userDataResult;
        set
        {
            if (value != userDataResult)
            {
                userDataResult = value;
                RaisePropertyChanged(nameof(UserDataResult));
            }
        }
    }
    
    private string authorizeUrl;
    public string AuthorizeUrl
    {
        get => authorizeUrl;
        set
        {
            if (value != authorizeUrl)
            {
                authorizeUrl = value;
                RaisePropertyChanged(nameof(AuthorizeUrl));
            }
        }
    }

    private ServerProviderType serverProviderType;
    public ServerProviderType ServerProviderType
    {
        get => serverProviderType;
        // Private setter that goes through the base SetProperty; PageShownAsync copies it from the
        // context each time the page is shown.
        private set => SetProperty(ref serverProviderType, value); 
    }
    public override void CancelOnGoingAsyncOperations()
    {
        // Only signals the running test. The test rethrows OperationCanceledException, and
        // PageShownAsync handles it.
        tokenSource?.Cancel();
    }

    /// <summary>
    /// Passes CancellationToken.None, so tokenSource never cancels the authorization step. The 'is
    /// var' pattern always matches, so any result with a non-empty token returns true, together
    /// with whatever the user-data call returned.
    /// </summary>
    private async Task<bool> TryAuthorizeAsync(AccountWizardContext context)
    {
        // The provider's own registration gives the scopes and the address the browser returns to.
        // The result is kept only when it carries a token, and user data is then fetched with it.
        if (await oauthService
                .SendAuthenticateRequest(context.ServerProviderType,
                    QuareFen.Localization.Resources.SharedStrings.GoogleLoginSuccessResponseBody,
                    QuareFen.Localization.Resources.SharedStrings.GenericLoginErrorResponseBody,
                    context.MailPersonalData.EmailAddress, CancellationToken.None) is { Token.Length: > 0 } result)
        {
            // Get user data
            if (await oauthService.GetAuthPersonalData(context.ServerProviderType, result.IdToken, result.Token) is var userResult)
            {
                // Both results are stored together. Later methods dereference both without null
                // checks and rely on this pairing.
                AuthorizeResult = result;
                UserDataResult = userResult;

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns false while an attempt is still running or when no token result was ever stored. On
    /// success, the identity from the provider overwrites the display name and address in the
    /// context.
    /// </summary>
    protected override Task<bool> OnTransitioningToNextPageAsync(AccountWizardContext context)
    {
        // Check for result.
        var result = !authorizingInProgress && authorizeResult != null;
        if (result)
        {
            context.IsOAuth = true;
            context.OAuthResult = AuthorizeResult;
            context.MailPersonalData.DisplayName = UserDataResult.DisplayName;
            context.MailPersonalData.EmailAddress = UserDataResult.EmailAddress;
            // Both entries of the pair get identical credentials, built from the provider's
            // address and the access token.
            context.MailPersonalData.Credentials =
                new MailCredentialsPair(
                    new MailCredentials(UserDataResult.EmailAddress, AuthorizeResult.Token),
                    new MailCredentials(UserDataResult.EmailAddress, AuthorizeResult.Token));
            context.CalendarPersonalData.UserName = UserDataResult.EmailAddress;
            context.ContactsUsername = UserDataResult.EmailAddress;
        }
        // The check is synchronous, so the result is wrapped in a completed task.
        return Task.FromResult(result);
    }

    /// <summary>
    /// Cancels any running test and clears the OAuth flags, so earlier pages see a non-OAuth
    /// context. Resetting the in-progress flag lets the flow start again the next time the page is
    /// shown.
    /// </summary>
    protected internal override void OnTransitioningToPreviousPage(AccountWizardContext context)
    {
        tokenSource?.Cancel();

        context.IsOAuth = false;
        context.OAuthResult = null;

        authorizingInProgress = false;

        base.OnTransitioningToPreviousPage(context);
    }

    /// <summary>
    /// Requires AuthorizeResult and UserDataResult to be set, because it dereferences both. Other
    /// exceptions are logged and count as failure; only cancellation escapes to the caller.
    /// </summary>
    protected async Task<bool> TryAuthenticateMail(MailConnectionSettingsPair mailConnectionSettings)
    {
        var authenticated = false;
        var mailCredentials = new MailCredentialsPair(
                                new MailCredentials(
                                    this.UserDataResult.EmailAddress,
                                    this.AuthorizeResult.Token),
                                new MailCredentials(
                                    this.UserDataResult.EmailAddress,
                                    this.AuthorizeResult.Token));
        // The source is disposed when the using block ends, whether the test succeeds, fails or is
        // cancelled.
        using (this.tokenSource = new CancellationTokenSource())
        {
            try
            {
                var authenticationResult = await accountWizardConnectionTester
                    .TestMailAuthentication(mailConnectionSettings, mailCredentials, new List<string>(), tokenSource.Token);
                // Turns a cancel that arrives just after the tester returns into an exception, so
                // a late cancel never counts as success.
                tokenSource.Token.ThrowIfCancellationRequested();
                authenticated = authenticationResult.IsSuccessful;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                logger.LogError(e);
            }
        }
        // Cleared after disposal, so a later cancel call never touches a disposed source.
        tokenSource = null;
        return authenticated;
    }

    /// <summary>
    /// Null host data returns false without testing. Unlike the mail test, there is no extra
    /// cancellation check after the call returns.
    /// </summary>
    protected async Task<bool> TryAuthenticateCalendar(CalendarHostData calendarHostData)
    {
        var authenticated = false;
        if (calendarHostData != null)
        {
            using (this.tokenSource = new CancellationTokenSource())
            {
                try
                {
                    var authenticationResult = await accountWizardConnectionTester
                        .TestCalendarAuthentication(calendarHostData, 
                        this.UserDataResult.EmailAddress, 
                        this.AuthorizeResult.Token, tokenSource.Token);
                    authenticated = authenticationResult.IsSuccessful;
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    logger.LogError(e);
                }
            }
            tokenSource = null;
        }
        return authenticated;
    }

    /// <summary>
    /// Same pattern as the calendar test: no host data means false, and a false result makes the
    /// caller drop ContactsHostData.
    /// </summary>
    protected async Task<bool> TryAuthenticateContacts(ContactsHostData contactsHostData)
    {
        var authenticated = false;
        if (contactsHostData != null)
        {
            using (this.tokenSource = new CancellationTokenSource())
            {
                try
                {
                    var authenticationResult = await accountWizardConnectionTester
                        .TestContactsAuthentication(contactsHostData,
                            this.UserDataResult.EmailAddress,
                            this.AuthorizeResult.Token, tokenSource.Token);
                    authenticated = authenticationResult.IsSuccessful;
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    logger.LogError(e);
                }
            }
            tokenSource = null;
        }
        return authenticated;
    }

    /// <summary>
    /// Shows the connection error dialog and returns true only when the user picks Retry. NeedHelp
    /// opens the help first and still returns false, so the caller goes back.
    /// </summary>
    private async Task<bool> ShowRetryErrorMessage()
    {
        var result = await ConnectionErrorInteraction.RaiseAsync(new Notification(
            OfficeStrings.OSM_CannotAuthenticateToServerCaption,
            OfficeStrings.OSM_Wizard_Errors_OAuth_AuthorizationError));

        if (result == WizardHelpDialogResult.NeedHelp)
        {
            HelpService.ShowAccountWizardHelp();
        }

        return result == WizardHelpDialogResult.Retry;
    }

    protected internal override async Task PageShownAsync(AccountWizardContext context)
    {
        ServerProviderType = context.ServerProviderType;
        // Guards against re-entry while an attempt from an earlier showing is still awaiting.
        if (!authorizingInProgress)
        {
            var authenticated = false;
            bool canceled = false;
            bool retry = false;
            do
            {
                // Reset on each pass, so only a fresh Retry answer repeats the loop.
                retry = false;
                try
                {
                    authorizingInProgress = true;

                    // Authorize async.
                    var authorized = await LoadingOperationAsync(() => TryAuthorizeAsync(context));

                    if (authorized)
                    {
                        var mailCredentialsAuthenticated = await TryAuthenticateMail(context.MailSettings);

                        // Mail success alone decides the outcome. Calendar and contacts results
                        // below only adjust the context.
                        if (mailCredentialsAuthenticated)
                        {
                            // Set before the optional calendar and contacts tests. Their failure
                            // clears the matching host data but never blocks advancing. For
                            // example, with OutlookHotmail a failed calendar test nulls
                            // CalendarHostData, yet the wizard still moves on.
                            authenticated = true;

                            if (context.ServerProviderType == ServerProviderType.OutlookHotmail)
                            {
                                var calendarAuthenticated = await TryAuthenticateCalendar(context.CalendarHostData);
                                if (calendarAuthenticated)
                                {
                                    context.CalendarPersonalData.CalendarAuthenticationSuccessful = true;
                                }
                                else
                                {
                                    // Clearing the host data drops the calendar from the account
                                    // setup instead of failing the whole step.
                                    context.CalendarHostData = null;
                                }
                                
                                var contactsAuthenticated = await TryAuthenticateContacts(context.ContactsHostData);
                                if (!contactsAuthenticated)
                                {
                                    context.ContactsHostData = null;
                                }
                            }
                            else if (context.ServerProviderType == ServerProviderType.Microsoft365Exchange ||
                                     context.ServerProviderType == ServerProviderType.ExchangeOnline)
                            {
                                // For both Exchange provider types, calendar and contacts settings
                                // come from the service rather than from a connection test.
                                exchangeAccountWizardContextService.SetCalendarAndContactsSettings(context,context.IsOAuth);
                            }
                            else if (context.ServerProviderType == ServerProviderType.Microsoft365Graph)
                            {
                                graphAccountWizardContextService.SetCalendarAndContactsSettings(context,context.IsOAuth);
                            }
                            else
                            {
                                // For every provider not named above, the calendar is marked as
                                // authenticated without a test.
                                context.CalendarPersonalData.CalendarAuthenticationSuccessful = true;
                            }
                        }
                        else
                        {
                            retry = await ShowRetryErrorMessage();
                        }
                    }
                    else
                    {
                        // A failed authorization gets the same retry dialog as a failed mail test.
                        retry = await ShowRetryErrorMessage();
                    }
                }
                catch (OperationCanceledException)
                {
                    // The test method's own reset was skipped by the rethrow, so the field is
                    // cleared here.
                    tokenSource = null;
                    authenticated = false;
                    canceled = true;
                    // Leaves the loop at once. The finally block still clears the in-progress
                    // flag.
                    break;
                }
                finally
                {
                    authorizingInProgress = false;
                }
            } while (retry);

            // Success moves forward. Failure without cancellation moves back. After a cancellation
            // neither navigation is triggered, because the cancelling action has already decided
            // where the wizard goes.
            if (authenticated)
            {
                await this.Next();
            }
            else if (!canceled)
            {
                this.Back();
            }
        }
        // Runs after the whole flow has finished, including after Next or Back have been called.
        await base.PageShownAsync(context);
    }


    /// <summary>
    /// Standard dispose pattern. Only a test source that is still live needs disposing, since
    /// finished tests dispose theirs in their using blocks.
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
        // The class has no finalizer, so this path always passes true.
        Dispose(disposing: true);
    }
}
