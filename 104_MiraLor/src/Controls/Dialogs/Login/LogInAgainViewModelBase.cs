/*
 * Backs a dialog that offers to log in again or skip. Its two commands route to the overridable
 * LogIn and SkipForNow methods. The login type and email it shows are copied from the service's
 * current user each time the dialog opens.
 */
namespace MiraLor.Controls.Dialogs.Login;

using QuareFen.Framework.Wpf.DialogService;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data;
using Prism.Commands;
using System.Windows.Input;

public class LogInAgainViewModelBase : DialogAware
{
    private readonly IBrivoViaService brivoViaService;
    private LoginType loginType;
    private string email;

    public LogInAgainViewModelBase(IBrivoViaService brivoViaService)
    {
        SkipForNowCommand = new DelegateCommand(SkipForNow);
        LogInCommand = new DelegateCommand(LogIn);

        this.brivoViaService = brivoViaService;
    }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        base.OnDialogOpened(parameters);

        // These are read when the dialog opens rather than in the constructor, so they match the
        // user present when the dialog is shown.
        LoginType = brivoViaService.User.LoginType;
        Email = brivoViaService.User.Email;
    }

    public LoginType LoginType
    {
        get => loginType;
        private set => SetProperty(ref loginType, value);
    }

    public string Email
    {
        get => email;
        private set => SetProperty(ref email, value);
    }

    public ICommand SkipForNowCommand { get; }

    public ICommand LogInCommand { get; }

    /// <summary>
    /// Empty here, so LogInCommand does nothing unless a subclass overrides this method.
    /// </summary>
    protected virtual void LogIn()
    {
    }

    protected virtual void SkipForNow()
    {
        RaiseRequestClose(null);
    }
}
