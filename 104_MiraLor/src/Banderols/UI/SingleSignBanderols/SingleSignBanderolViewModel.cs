/*
 * Banderol view model showing sign-in state, with every value fixed once in the constructor. When
 * signed in, it formats the message with the user's alias, using the association text if the
 * purchase is associated. When signed out, it creates SignInCommand, which opens the login dialog
 * with this banderol's source name.
 */
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using QuareFen.Localization.Resources;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.Login.Bag;
using Prism.Commands;

namespace MiraLor.Banderols.UI.SingleSignBanderols;

public class SingleSignBanderolViewModel : BanderolViewModel
{
    private readonly IDialogsService dialogsService;

    public SingleSignBanderolViewModel(IDialogsService dialogsService,
        bool isSignIn,
        bool isPurchaseAssociated,
        IBrivoViaService brivoViaService)
    {
        this.dialogsService = dialogsService;

        IsSignIn = isSignIn;

        if (IsSignIn)
        {
            User = GetUserAlias(brivoViaService.User);

            if (isPurchaseAssociated)
            {
                Message = string.Format(SharedStrings.SignedInWithAssociationMessage, User);
            }
            else
            {
                Message = string.Format(SharedStrings.SignedInMessage, User);
            }
        }
        else
        {
            // SignInCommand is created only in the signed-out branch, so it stays null while
            // signed in.
            SignInCommand = new DelegateCommand(SignIn);
            Message = SharedStrings.SingleSignedOutMessage;
        }
    }

    public bool IsSignIn { get; }

    public string User { get; }

    public string Message { get; }

    public ICommand SignInCommand { get; private set; }

    private void SignIn()
    {
        LoginDialogParameters parameters = new LoginDialogParameters("SingleSignOnBanderol");

        dialogsService.ShowLoginDialog(parameters);
    }

    private string GetUserAlias(User user)
    {
        // Falls back from the current alias to the name, and then to an empty string.
        return user.CurrentAlias ?? user.Name ?? string.Empty;
    }
}
