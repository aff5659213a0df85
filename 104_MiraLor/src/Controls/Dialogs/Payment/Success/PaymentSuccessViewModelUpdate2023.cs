/*
 * A wizard step view model with Id "Success" that exposes two commands. Each command finishes the
 * wizard through StepTransition and then opens the updated login dialog. The two differ only in
 * the starting view name and title they pass, while the label given at construction goes to the
 * dialog in both cases.
 */
using System.Windows.Input;
using MiraLor;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using QuareFen.Localization.Resources;

namespace MiraLor.Controls.Dialogs.Payment.Success;

public class PaymentSuccessViewModelUpdate2023 : WizardStepViewModel
{
    private readonly IDialogsService dialogService;
    private readonly string label;

    public PaymentSuccessViewModelUpdate2023(IStepTransition stepTransition, string defaultNavigateBackStep, IDialogsService dialogService, string label) : base(stepTransition, defaultNavigateBackStep)
    {
        this.dialogService = dialogService;
        this.label = label;
    }

    public override string Id => "Success";

    /// <summary>
    /// A new DelegateCommand is built each time the property is read, so repeated reads return
    /// distinct instances.
    /// </summary>
    public ICommand SignInCommand => new DelegateCommand(SignIn);

    public ICommand CreateAccountCommand => new DelegateCommand(CreateAccount);

    private void CreateAccount(object obj)
    {
        // Finish runs before the dialog is requested, so the wizard step is ended first and the
        // login dialog opens afterward.
        StepTransition.Finish();
        // The first, fourth, fifth and last arguments match SignIn; only the view name
        // "CreateAccount" and the button-text title differ.
        LoginDialogParameters param = new LoginDialogParameters("Mandatory Login After Purchase", "CreateAccount", SharedStrings.CreateAnAccountButtonText, SharedStrings.SignInViewDescripteion, label, true);
        dialogService.ShowUpdatedLoginDialog(param);
    }

    private void SignIn(object obj)
    {
        StepTransition.Finish();
        LoginDialogParameters param = new LoginDialogParameters("Mandatory Login After Purchase", "SelectLogin", SharedStrings.LoginWindowSignInTitle, SharedStrings.SignInViewDescripteion, label, true);
        dialogService.ShowUpdatedLoginDialog(param);
    }
}
