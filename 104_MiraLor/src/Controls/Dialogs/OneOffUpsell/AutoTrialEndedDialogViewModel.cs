/*
 * Backs the dialog shown after an automatic trial ends, offering either lifetime access or
 * read-only mode. Switching to read-only only requests close. Choosing lifetime access closes the
 * dialog and then starts the premium offer flow in the background, tagged with this dialog's own
 * analytics source.
 */
using System.Windows.Input;
using Prism.Commands;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;
using MiraLor.Settings;

namespace MiraLor.Controls.Dialogs.OneOffUpsell;

public class AutoTrialEndedDialogViewModel : DialogAware
{
    private readonly IUpgrader upgrader;
    private readonly ILogger logger;

    public AutoTrialEndedDialogViewModel(IUpgrader upgrader, ILogger logger)
    {
        this.upgrader = upgrader;
        this.logger = logger;

        GetLifetimeAccessCommand = new DelegateCommand(GetLifetimeAccess);
        SwitchToReadOnlyCommand = new DelegateCommand(() => RaiseRequestClose());
    }

    public ICommand GetLifetimeAccessCommand { get; }

    public ICommand SwitchToReadOnlyCommand { get; }

    private void GetLifetimeAccess()
    {
        // The close request comes first, so the dialog is gone before the offers flow starts.
        RaiseRequestClose();

        var analyticsAction = new GA4UserFlowData("auto trial ended dialog", TriggeredBySource.AutoTrial);
        upgrader.ShowPremiumOffers(false, "auto trial ended dialog", analyticsAction)
            .Forget(logger);
    }
}
