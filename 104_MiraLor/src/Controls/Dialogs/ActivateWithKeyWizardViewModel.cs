/*
 * Drives the key-activation wizard. When the dialog opens with activation parameters, it stores
 * who triggered it and any pending key, then starts at the "ActivateWithKey" step. The wizard base
 * asks CreateStepViewModel for each step id it reaches, and this class builds the matching step
 * from its injected services. It passes itself to each step so the step can move the wizard on.
 * Opening with any other parameter type starts no step at all.
 */
using MiraLor.Account;
using MiraLor.DialogServices;
using MiraLor.DialogServices.Parameters;
using QuareFen.Account.Product;
using QuareFen.BrivoVia;
using MiraLor.Controls.Dialogs.GoPremium.ActivateWithKey;
using MiraLor.Help;
using MiraLor.Logging;
using MiraLor.Utils.Analytics;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.Controls.Dialogs.Login.OneOff;
using System;

namespace MiraLor.Controls.Dialogs;

public sealed class ActivateWithKeyWizardViewModel : WizardViewModel
{
    private readonly IManageAccount _manageAccount;
    private readonly IBrivoViaService _brivoVia;
    private readonly IGA4Analytics _ga4Analytics;
    private readonly IOneOffPlans _oneOffDetails;
    private readonly IDialogsService _dialogsService;
    private readonly IAppResourcesProvider _appResourcesProvider;
    private readonly IKeyActivator _keyActivator;
    private readonly ILogger _logger;
    private readonly HelpCenter _helpCenter;

    /// <summary>
    /// Both fields are set in OnDialogOpened before InitializeFirstStep, so the first step receives
    /// them when it is built.
    /// </summary>
    private string? _triggeredBy;
    private string _pendingActivationKey;

    public ActivateWithKeyWizardViewModel(
        IManageAccount manageAccount,
        IBrivoViaService brivoVia,
        IGA4Analytics ga4Analytics,
        IOneOffPlans oneOffDetails,
        IDialogsService dialogsService,
        ILogger logger,
        HelpCenter helpCenter,
        IAppResourcesProvider appResourcesProvider,
        IKeyActivator keyActivator)
    {
        _manageAccount = manageAccount;
        _brivoVia = brivoVia;
        _ga4Analytics = ga4Analytics;
        _oneOffDetails = oneOffDetails;
        _dialogsService = dialogsService;
        _appResourcesProvider = appResourcesProvider;
        _keyActivator = keyActivator;
        _logger = logger;
        _helpCenter = helpCenter;
    }

    public override void OnDialogOpened(IDialogParameters parameters)
    {
        if (parameters is ActivateKeyDialogParameters activateWithKeyParameters)
        {
            _triggeredBy = activateWithKeyParameters.TriggeredBy;
            _pendingActivationKey = activateWithKeyParameters.PendingActivationKey;

            InitializeFirstStep("ActivateWithKey");
        }
    }

    protected override IWizardStep CreateStepViewModel(string stepId)
    {
        IWizardStep stepVm = null;

        switch (stepId)
        {
            case "ActivateWithKey":
                // This step gets a newly created Logger rather than the injected _logger, and null
                // as its second argument.
                stepVm = new ActivateWithKeyViewModel(this, null, _triggeredBy, new Logger(),
                    _ga4Analytics, _pendingActivationKey, _dialogsService, _helpCenter,
                    _keyActivator);
                break;

            case "GoPremiumFinish":
                // The login state is read when this step is created, not when the wizard opens.
                stepVm = new GoPremiumFinishViewModel(_manageAccount, _dialogsService, this, _logger, _brivoVia.User.IsLogged);
                break;

            case "InvalidOneOff":
                stepVm = new InvalidOneOffViewModel(this, null,
                    _appResourcesProvider.GetString("OneOffDialogMessage2"),
                    _oneOffDetails);
                break;

            default:
                // An unknown step id throws, so every id a step navigates to needs a case here.
                throw new ArgumentException("Not supported Login Step");
        }

        return stepVm;
    }
}
