/*
 * Implements IUpgrader for the Microsoft Store build by opening the UWP Go Premium dialog instead
 * of running a purchase. Upgrade, Extend, the bound GoPremiumCommand and ShowPremiumOffers all end
 * in dialogsService.ShowUwpGoPremiumDialog. IsBusy is raised while the comparison table is being
 * shown, and the command's can-execute check reads it.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using MiraLor.DialogServices;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;
using MiraLor.WindowsStore.GoPremiumUWP;
using MiraLor.WindowsStore.GoPremiumUWP.GoPremiumUWPPrompt;
using Prism.Commands;
using Prism.Mvvm;

namespace MiraLor.WindowsStore.LockedFeatures;

internal class MicrosoftStoreOfficeSuiteUpgrader : BindableBase, IUpgrader
{
    private readonly IDialogsService dialogsService;

    private DelegateCommand<TriggeredBySource?> goPremiumCommand;
    private bool isBusy;

    public MicrosoftStoreOfficeSuiteUpgrader(IDialogsService dialogsService)
    {
        this.dialogsService = dialogsService;

        InitCommands();
    }

    public bool IsBusy
    {
        get => isBusy;
        set => SetProperty(ref isBusy, value);
    }

    public ICommand GoPremiumCommand => goPremiumCommand;

    /// <summary>
    /// inApp, discountCode and cartRedirectParams are not used. The returned task is already
    /// complete once the dialog call returns.
    /// </summary>
    public Task Upgrade(string clickedBy, string inApp, string discountCode, GA4UserFlowData userFlowData, CartRedirectParams cartRedirectParams)
    {
        ShowComparisonTable(clickedBy, userFlowData);

        return Task.CompletedTask;
    }

    public Task Extend(string clickedBy, GA4UserFlowData userFlowData)
    {
        ShowComparisonTable(clickedBy, userFlowData);

        return Task.CompletedTask;
    }

    public Task BuyAddOn(string clickedBy, string inApp, GA4UserFlowData userFlowData)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Only clickedBy is passed on. The dialog gets fixed Multiple plans flow data tagged
    /// GoPremiumButton.
    /// </summary>
    public Task ShowPremiumOffers(bool isAutoPrompted, string clickedBy, GA4UserFlowData userFlowData)
    {
        var goPremiumParameters = new MicrosoftStoreGoPremiumParameters(clickedBy,
            new GA4UserFlowData("Multiple plans", TriggeredBySource.GoPremiumButton));

        dialogsService.ShowUwpGoPremiumDialog(goPremiumParameters);

        return Task.CompletedTask;
    }


    /// <summary>
    /// The userFlowData argument is not read; the dialog always gets Comparison table flow data
    /// tagged GoPremiumButton. The finally block clears IsBusy even if showing the dialog throws.
    /// </summary>
    private void ShowComparisonTable(string clickedBy, GA4UserFlowData userFlowData)
    {
        IsBusy = true;

        try
        {
            var goPremiumParameters = new MicrosoftStoreGoPremiumParameters(clickedBy, new GA4UserFlowData("Comparison table", TriggeredBySource.GoPremiumButton));
            dialogsService.ShowUwpGoPremiumDialog(goPremiumParameters);
        }
        finally
        {
            IsBusy = false;
        }
    }


    private void InitCommands()
    {
        goPremiumCommand = new(UpgradeCommandMethod, (triggeredBy) => !IsBusy);
    }

    private void UpgradeCommandMethod(TriggeredBySource? triggeredBy)
    {
        // A null source falls back to the enum's default value, whose name then becomes clickedBy.
        var currentTriggeredBy = triggeredBy ?? default;
        var userFlowData = new GA4UserFlowData("Comparison table", currentTriggeredBy);

        ShowComparisonTable(currentTriggeredBy.ToString(), userFlowData);
    }
}
