/*
 * View model for the signed-in account panel. It shows an alias label chosen from the user's login
 * type and offers commands for changing the profile picture, resending email and opening the
 * change-password or set-password dialogs. It subscribes to the service's UserInfoChanged so the
 * alias refreshes, and unsubscribes when disposed with disposing true.
 */
using QuareFen.Framework.Wpf.Commands.PrismCommands;
using QuareFen.BrivoVia;
using MiraLor.EventArguments;
using MiraLor.Controls.Dialogs.Login.Bag;
using QuareFen.Wpf.Windows;
using MiraLor.AppMode;
using MiraLor.AutoUpdate;
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.Dialogs.Login;
using MiraLor.Controls.Dialogs.ViewModels;
using MiraLor.Controls.FileMenuWindow.Account.ViewModels;
using MiraLor.DialogServices;
using MiraLor.BrivoVia;
using OfficeSuite.BrivoVia.Exceptions;
using Prism.Commands;
using System;
using System.Windows.Input;

namespace MiraLor;

public partial class LoggedInViewModel : UserViewModel
{
    private string _aliasText;
    private bool _isBusy;
    private string _error;
    private bool _disposed;
    private DelegateCommand _changeProfilePictureCommand;
    private DelegateCommand _resendEmailCommand;
    private DelegateCommand _openChangePasswordDialogCommand;
    private DelegateCommand _openSetPasswordDialogCommand;
    private readonly IBrivoViaService brivoViaService;
    private readonly IDialogsService dialogsService;

    public LoggedInViewModel(
        IUpdateChannelStore updateChannelStore, 
        Func<IBetaChannelViewModel> betaChannelViewModel,
        IBrivoViaService brivoViaService, 
        Action manageAccount,
        IDialogsService dialogsService,
        IApplicationMode applicationMode,
        Func<UserInfo> currentUserFactory)
        : base(updateChannelStore, betaChannelViewModel, manageAccount, dialogsService, applicationMode, currentUserFactory)
    {
        // CurrentUser is taken from the factory once, while the alias always reads
        // brivoViaService.User.
        CurrentUser = currentUserFactory();
        this.brivoViaService = brivoViaService;
        this.brivoViaService.UserInfoChanged += Instance_UserInfoChanged;

        // Initialize reads brivoViaService.User, so the service field must be assigned before this
        // call, as it is above.
        Initialize();

        InitCommands();

        // The commands hold only method delegates, so dialogsService only needs to be set before
        // OpenSetPasswordDialog runs.
        this.dialogsService = dialogsService;
    }

    public ICommand ResendEmailCommand => _resendEmailCommand;

    public ICommand ChangeProfilePictureCommand => _changeProfilePictureCommand;

    public ICommand OpenChangePasswordDialogCommand => _openChangePasswordDialogCommand;

    public ICommand OpenSetPasswordDialogCommand => _openSetPasswordDialogCommand;

    /// <summary>
    /// Each change re-raises CanExecuteChanged on the resend-email command, whose predicate reads
    /// this flag.
    /// </summary>
    public bool IsBusy
    {
        get => _isBusy;
        private set
        {
            SetProperty(ref _isBusy, value);
            _resendEmailCommand.RaiseCanExecuteChanged();
        }
    }

    public string Error
    {
        get => _error;
        private set => SetProperty(ref _error, value);
    }

    public string AliasText
    {
        get => _aliasText;
        private set => SetProperty(ref _aliasText, value);
    }

    public UserInfo CurrentUser { get; }

    /// <summary>
    /// Base disposal and handler removal happen only when disposing is true; a false call just
    /// marks the instance disposed, and later calls return at once.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (_disposed)
        {
            return;
        }

        if (disposing)
        {
            base.Dispose(disposing);
            brivoViaService.UserInfoChanged -= Instance_UserInfoChanged;
        }

        _disposed = true;
    }

    private void InitCommands()
    {
        // Only the resend-email command has a can-execute predicate; the others are always
        // enabled.
        _changeProfilePictureCommand = new DelegateCommand(() => ChangeProfilePicture(brivoViaService));
        _resendEmailCommand = new DelegateCommand(ResendEmail, () => !IsBusy);

        _openChangePasswordDialogCommand = new DelegateCommand(OpenChangePasswordDialog);
        _openSetPasswordDialogCommand = new DelegateCommand(OpenSetPasswordDialog);
    }

    private void OpenSetPasswordDialog()
    {
        dialogsService.ShowSetPasswordDialog();
    }

    /// <summary>
    /// A new ChangePasswordViewModel is built for each opening and bound as the dialog's
    /// DataContext.
    /// </summary>
    private void OpenChangePasswordDialog()
    {
        var dialog = new ChangePasswordDialog();
        var viewModel = new ChangePasswordViewModel(brivoViaService);
        dialog.DataContext = viewModel;
        dialog.ShowDialog();
    }

    /// <summary>
    /// Shows the message over EldaNix.Current.MainWindow with the shared error title, an OK button
    /// and an error image.
    /// </summary>
    private void ShowErrorMessage(string message)
    {
        GaldeTix.Show(
            EldaNix.Current.MainWindow,
            message,
            QuareFen.Localization.Resources.SharedStrings.ErrorTitle,
            GaldeTixButton.OK, GaldeTixImage.Error);
    }

    /// <summary>
    /// The editor opens only when the service's user is logged in and has CustomProfile set;
    /// otherwise the command does nothing. The local CurrentUser hides the property of the same
    /// name.
    /// </summary>
    private void ChangeProfilePicture(IBrivoViaService brivoVia)
    {
        var CurrentUser = brivoVia.User;
        if (CurrentUser.IsLogged && CurrentUser.CustomProfile)
        {
            ProfileImageEditorDialog dialog = new ProfileImageEditorDialog();
            var viewModel = new ProfileImageViewModel(brivoVia);

            dialog.DataContext = viewModel;

            dialog.ShowDialog();
        }
    }

    private void Instance_UserInfoChanged(object sender, UserInfoArgs newUserInfo)
    {
        Initialize();
    }

    private void Initialize()
    {
        SetCurrentAlias(brivoViaService.User);
    }

    private void SetCurrentAlias(User newUserInfo)
    {
        AliasText = GetAliasText(newUserInfo);
    }
   
    /// <summary>
    /// Any login type other than PHONE gets the email text.
    /// </summary>
    private string GetAliasText(User newUserInfo)
    {
        string text = string.Empty;
        if (newUserInfo.LoginType == QuareFen.BrivoVia.Data.LoginType.PHONE)
        {
            text = QuareFen.Localization.Resources.SharedStrings.AccountPhoneNumberText;
        }
        else
        {
            text = QuareFen.Localization.Resources.SharedStrings.AccountEmailText;
        }
        return text;
    }
}
