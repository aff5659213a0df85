/*
 * Builds PaymentSuccessViewModel instances. The four services are injected once through the
 * constructor and passed into every view model it creates, together with the step, alias, login
 * flag and cart data supplied on each call.
 */
using MiraLor.Account;
using MiraLor.DialogServices;
using MiraLor.Installations;
using MiraLor.BrivoVia.Upgrade;
using QuareFen.BrivoVia;

namespace MiraLor.Controls.Dialogs.Payment.Success;

public class PaymentSuccessVMFactory
{
    private readonly IManageAccount manageAccount;
    private readonly IDialogsService dialogsService;
    private readonly InstallationChecker installationChecker;
    private readonly IBrivoViaService brivoViaService;

    /// <summary>
    /// The same service instances are shared by every view model this factory creates.
    /// </summary>
    public PaymentSuccessVMFactory(IManageAccount manageAccount, IDialogsService dialogsService, InstallationChecker installationChecker, IBrivoViaService brivoViaService)
    {
        this.manageAccount = manageAccount;
        this.dialogsService = dialogsService;
        this.installationChecker = installationChecker;
        this.brivoViaService = brivoViaService;
    }

    public PaymentSuccessViewModel Create(IStepTransition stepTransition, string defaultNavigateBackStep, string userAlias, CartParams cartParams, bool isUserLoggedIn)
    {
        // Only IsTrialAvailable and IsAddOn are read from cartParams, so a null cartParams throws
        // here before any view model exists; the arguments must follow the PaymentSuccessViewModel
        // constructor's parameter order.
        return new PaymentSuccessViewModel(stepTransition, defaultNavigateBackStep, userAlias, manageAccount, dialogsService, installationChecker, cartParams.IsTrialAvailable, isUserLoggedIn, brivoViaService, cartParams.IsAddOn);
    }
}
