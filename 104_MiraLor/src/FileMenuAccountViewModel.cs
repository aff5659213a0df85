/*
 * Drives the file menu's account area by choosing which AccountViewModel to show: logged in,
 * logged-out premium or logged-out free. It rebuilds that view model whenever the service reports
 * a user change or the application mode changes. It exposes sign-in, sign-out, manage-account and
 * refresh commands, gated by IsBusy and IsLoading, whose setters re-raise CanExecuteChanged on the
 * commands that read them. Server errors from managing and refreshing go to a ServerLogoutHandler;
 * other failures show a localized error dialog or are logged.
 */
using CommunityToolkit.Mvvm.Input;
using QuareFen;
using QuareFen.Account.Session;
using QuareFen.Constants.AppInfo;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using QuareFen.BrivoVia;
using MiraLor.EventArguments;
using MiraLor.Controls.Dialogs.Login.Bag;
using QuareFen.Monetization.Premium;
using QuareFen.Wpf.Windows;
using MiraLor.Account;
using MiraLor.AppMode;
using MiraLor.AutoUpdate;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.Login;
using MiraLor.Controls.Dialogs.ViewModels;
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using MiraLor.Logging;
using MiraLor.BrivoVia;
using MiraLor.Partners;
using MiraLor.Utils.Products;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Exceptions;
using ServerCodeErrorException = MiraLor.BrivoVia.Errors.ServerCodeErrorException;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using ILogger = QuareFen.Core.Contracts.Interfaces.ILogger;

namespace MiraLor;

public class FileMenuAccountViewModel : BindableBase
{
    private readonly BrivoViaAppInfo _appInfo;
    private readonly IDialogsService dialogsService;
    private readonly IUpdateChannelStore updateChannelStore;
    private readonly Func<IBetaChannelViewModel> betaChannelViewModel;
    private readonly IBrivoViaService brivoViaService;
    private readonly IPartnerProvider partnerProvider;

    private DelegateCommand<EventToCommandArgs> _signInCommand;
    private DelegateCommand _signOutCommand;
    private DelegateCommand _manageAccountCommand;
    private DelegateCommand _refreshAccountInfoCommand;
    private bool _isBusy;
    private bool _isLoading;
    /// <summary>
    /// True only while SignInCore's login dialog is open, so Instance_UserInfoChanged skips
    /// rebuilds during sign-in; SignInCore rebuilds once afterwards.
    /// </summary>
    private bool _isLogging;
    private AccountViewModel _accountViewModel;
    private readonly IApplicationMode applicationModeService;
    private readonly Func<UserInfo> currentUserFactory;
    /// <summary>
    /// Created once in the constructor and shared by ManageAccount and RefreshAccountInfo for token
    /// and access errors.
    /// </summary>
    private ServerLogoutHandler serverLogoutHandler;

    public FileMenuAccountViewModel(
        BrivoViaAppInfo appInfo,
        IDialogsService dialogsService,
        IUpdateChannelStore updateChannelStore, 
        Func<IBetaChannelViewModel> betaChannelViewModel,
        IBrivoViaService brivoViaService, 
        IPartnerProvider partnerProvider,
        IApplicationModeViewModel applicationMode,
        IApplicationMode applicationModeService,
        Func<UserInfo> currentUserFactory)
    {
        _appInfo = appInfo;
        this.dialogsService = dialogsService;
        this.updateChannelStore = updateChannelStore;
        this.betaChannelViewModel = betaChannelViewModel;
        this.brivoViaService = brivoViaService;
        this.partnerProvider = partnerProvider;
        ApplicationMode = applicationMode;
        this.applicationModeService = applicationModeService;
        this.currentUserFactory = currentUserFactory;

        CurrentUser = this.currentUserFactory();

        this.brivoViaService.UserInfoChanged += Instance_UserInfoChanged;

        this.applicationModeService.ModeChanged += ApplicationMode_ModeChanged;

        serverLogoutHandler = new ServerLogoutHandler(
            brivoViaService,
            new WpfServerLogoutNotice(dialogsService),
            new Logger());

        CreateAccountViewModel(this.brivoViaService.User.IsLogged);

        // Must run before anything sets IsBusy or IsLoading, because their setters call
        // RaiseCanExecuteChanged on command fields that are null until here.
        InitCommands();
    }

    public AccountViewModel AccountViewModel
    {
        get => _accountViewModel;
        private set => SetProperty(ref _accountViewModel, value);
    }

    /// <summary>
    /// Set for the whole of SignOut and ManageAccount; while true, sign-in, sign-out and
    /// manage-account are disabled, but refresh is not.
    /// </summary>
    public bool IsBusy
    {
        get => _isBusy;
        private set
        {
            SetProperty(ref _isBusy, value);
            _signOutCommand.RaiseCanExecuteChanged();
            _manageAccountCommand.RaiseCanExecuteChanged();
            _signInCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// True while RefreshAccountInfo runs; it disables refresh, sign-out and manage-account but
    /// leaves sign-in enabled.
    /// </summary>
    public bool IsLoading
    {
        get => _isLoading;
        private set
        {
            SetProperty(ref _isLoading, value);
            _refreshAccountInfoCommand.RaiseCanExecuteChanged();
            _signOutCommand.RaiseCanExecuteChanged();
            _manageAccountCommand.RaiseCanExecuteChanged();
        }
    }

    public ICommand SignInCommand => _signInCommand;

    public ICommand SignOutCommand => _signOutCommand;

    public ICommand ManageAccountCommand => _manageAccountCommand;

    public ICommand RefreshAccountInfoCommand => _refreshAccountInfoCommand;

    public IApplicationModeViewModel ApplicationMode { get; }

    public UserInfo CurrentUser { get; }

    private void InitCommands()
    {
        _signInCommand = new DelegateCommand<EventToCommandArgs>(SignIn, args => !IsBusy);
        _signOutCommand = new DelegateCommand(SignOut, () => !IsBusy && !IsLoading);
        _manageAccountCommand = new DelegateCommand(ManageAccount, () => !IsBusy && !IsLoading);
        _refreshAccountInfoCommand = new DelegateCommand(RefreshAccountInfo, () => !IsLoading);
    }

    /// <summary>
    /// Disposes the current view model before replacing it; for a LoggedInViewModel this also
    /// detaches its UserInfoChanged handler. A logged-in user always gets LoggedInViewModel,
    /// whatever the mode. A logged-out premium user gets LoggedOutPremiumViewModel with the benefit
    /// list picked by ProductIdentifier.IsPdfEditor. Anyone else gets LoggedOutFreeViewModel.
    /// ManageAccount is handed down so each child starts the same manage flow.
    /// </summary>
    private void CreateAccountViewModel(bool currentUserIsLogged)
    {
        AccountViewModel?.Dispose();

        if (currentUserIsLogged)
        {
            AccountViewModel = new LoggedInViewModel(
                updateChannelStore,
                betaChannelViewModel,
                brivoViaService, 
                ManageAccount,
                dialogsService,
                applicationModeService,
                currentUserFactory);
            return;
        }

        if (applicationModeService.IsPremium)
        {
            // Mobile support goes in as one flag, true when either Android or iOS is supported.
            var premiumBenefits = new PremiumBenefits(
                applicationModeService.StorageSize,
                false,
                applicationModeService.IsAndroidSupported || applicationModeService.IsIOSSupported,
                brivoViaService.MaxAccounts,
                false);

            AccountViewModel = new LoggedOutPremiumViewModel(
                updateChannelStore,
                ProductIdentifier.IsPdfEditor
                    ? premiumBenefits.PdfExtraLoggedOutPremiumBenefits
                    : premiumBenefits.OfficeSuiteLoggedOutPremiumBenefits,
                betaChannelViewModel,
                ManageAccount,
                dialogsService,
                applicationModeService,
                currentUserFactory);
        }
        else
        {
            AccountViewModel = new LoggedOutFreeViewModel(
                updateChannelStore,
                betaChannelViewModel,
                _appInfo.AppId,
                !ProductIdentifier.IsPdfEditor,
                brivoViaService,
                ManageAccount,
                dialogsService,
                applicationModeService,
                currentUserFactory);
        }
    }

    /// <summary>
    /// A null parameter or non-key event args (such as a click) signs in; for key events, only
    /// Enter or Space does, and other keys are ignored.
    /// </summary>
    private void SignIn(EventToCommandArgs param)
    {
        if (param?.EventArgs is not KeyEventArgs eventArgs
            || eventArgs.Key == Key.Enter || eventArgs.Key == Key.Space)
        {
            SignInCore();
        }
    }

    /// <summary>
    /// The dialog call is bracketed by _isLogging and the user is read after it returns. Only a
    /// successful login rebuilds the view model; a cancelled dialog leaves the current one in
    /// place.
    /// </summary>
    private void SignInCore()
    {
        _isLogging = true;
        var dialogParameters = new LoginDialogParameters("Account");
        dialogsService.ShowLoginDialog(dialogParameters);
        _isLogging = false;

        User newUserInfo = brivoViaService.User;
        if (newUserInfo.IsLogged)
        {
            CreateAccountViewModel(newUserInfo.IsLogged);
        }
    }

    /// <summary>
    /// Logout is tried only when EldaNix.Current is non-null. If the user is then logged out and
    /// IsPremiumLoginRequired holds, RequestPremiumLogin forces a new login. Server errors show
    /// their localized text and anything else the generic text, and IsBusy is cleared in every
    /// case.
    /// </summary>
    private async void SignOut()
    {
        IsBusy = true;

        try
        {
            if (EldaNix.Current != null)
            {
                await brivoViaService.TryLogout();
            }

            if (!brivoViaService.User.IsLogged && IsPremiumLoginRequired())
            {
                await RequestPremiumLogin();
            }
        }
        catch (ServerCodeErrorException errorEx)
        {
            string msg = errorEx.GetLocalizedErrorMessage();
            ShowErrorMessage(msg);
        }
        catch (Exception)
        {
            string msg = QuareFen.Localization.Resources.SharedStrings.OSM_GenericErrorMessage;
            ShowErrorMessage(msg);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Filters are checked in order: AUTH_TOKEN_INVALID logs out, and NO_ACCESS logs out and
    /// prompts sign-in. Any other server code shows its localized text, ServerUnavailableException
    /// shows the no-connection text, and anything else shows the generic text.
    /// </summary>
    private async void ManageAccount()
    {
        IsBusy = true;

        try
        {
            await ManageAccountSingleton.Instance.Manage();
        }
        catch (ServerCodeErrorException serverCodeErrorEx) when (serverCodeErrorEx.Code == ApiErrorCode.AUTH_TOKEN_INVALID)
        {
            await serverLogoutHandler.LogoutOnServerExceptionAsync(serverCodeErrorEx, CancellationToken.None);
        }
        catch (ServerCodeErrorException errorEx) when (errorEx.Code == ApiErrorCode.NO_ACCESS)
        {
            await serverLogoutHandler.LogoutOnServerExceptionAndPromptSignInAsync(errorEx, CancellationToken.None);
        }
        catch (ServerCodeErrorException ex)
        {
            string msg = ex.GetLocalizedErrorMessage();
            ShowErrorMessage(msg);
        }
        catch (ServerUnavailableException)
        {
            string msg = QuareFen.Localization.Resources.SharedStrings.NoConnectionError;
            ShowErrorMessage(msg);
        }
        catch (Exception)
        {
            string msg = QuareFen.Localization.Resources.SharedStrings.OSM_GenericErrorMessage;
            ShowErrorMessage(msg);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Does nothing when logged out; otherwise login is refreshed before purchase. Unlike
    /// ManageAccount, NO_USER is handled like NO_ACCESS, and other errors are only logged. For
    /// example, NO_USER from RefreshPurchase leads to a logout with a sign-in prompt, then
    /// IsLoading becomes false.
    /// </summary>
    private async void RefreshAccountInfo()
    {
        IsLoading = true;

        try
        {
            if (brivoViaService.User.IsLogged)
            {
                await brivoViaService.RefreshLogin();
                await brivoViaService.RefreshPurchase();
            }
        }
        catch (ServerCodeErrorException serverCodeErrorEx) when (serverCodeErrorEx.Code == ApiErrorCode.AUTH_TOKEN_INVALID)
        {
            await serverLogoutHandler.LogoutOnServerExceptionAsync(serverCodeErrorEx, CancellationToken.None);
        }
        catch (ServerCodeErrorException errorEx) when (errorEx.Code == ApiErrorCode.NO_ACCESS || errorEx.Code == ApiErrorCode.NO_USER)
        {
            await serverLogoutHandler.LogoutOnServerExceptionAndPromptSignInAsync(errorEx, CancellationToken.None);
        }
        catch (Exception ex)
        {
            Log.WriteError(nameof(FileMenuAccountViewModel), ex.ToString());
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// False when the provider supplies no partner; true only for PartnerName.EvdeRel.
    /// </summary>
    private bool IsPremiumLoginRequired()
    {
        return partnerProvider.TryProvide(out PartnerName partner) && partner == PartnerName.EvdeRel;
    }

    /// <summary>
    /// If the login dialog closes with no user, EldaNix.Current.Shutdown is called. If the user is
    /// logged in but not premium, the mandatory subscription dialog is shown; if still not premium
    /// after it, the user is logged out and Shutdown is called. Only a logged-in premium user
    /// carries on.
    /// </summary>
    private async Task RequestPremiumLogin()
    {
        var dialogParameters = new LoginDialogParameters("Account");
        dialogsService.ShowLoginDialog(dialogParameters);

        if (!brivoViaService.User.IsLogged)
        {
            EldaNix.Current.Shutdown();
            return;
        }

        if (!applicationModeService.IsPremium)
        {
            MandatorySubscriptionDialogParameters mandatorySubscriptionDialogParameters = new("EvdeRelMandatoryKeySubscriptionDialog");
            dialogsService.ShowMandatorySubscriptionDialog(mandatorySubscriptionDialogParameters);

            if (!applicationModeService.IsPremium)
            {
                await brivoViaService.TryLogout();
                EldaNix.Current.Shutdown();
            }
        }
    }

    private void ShowErrorMessage(string message)
    {
        string title = QuareFen.Localization.Resources.SharedStrings.ErrorTitle;
        dialogsService.ShowErrorMessage(message, title);
    }

    /// <summary>
    /// Skipped while a sign-in dialog is open; otherwise it rebuilds from the new user's login
    /// state, then refreshes the sign-out command.
    /// </summary>
    private void Instance_UserInfoChanged(object sender, UserInfoArgs userChangedInfo)
    {
        if (_isLogging)
        {
            return;
        }

        CreateAccountViewModel(userChangedInfo.NewUser.IsLogged);
        _signOutCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// A mode change can move a logged-out user between the free and premium view models, so the
    /// view model is rebuilt with the current login state.
    /// </summary>
    private void ApplicationMode_ModeChanged(object sender, ApplicationModeChangedEventArgs e)
    {
        CreateAccountViewModel(brivoViaService.User.IsLogged);
    }
}
