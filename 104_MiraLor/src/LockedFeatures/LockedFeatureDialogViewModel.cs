using System.Threading.Tasks;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using MiraLor.AppMode;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.DialogServices;
using MiraLor.Utils.Analytics;

namespace MiraLor.LockedFeatures;

/// <summary>
/// The locked feature dialog of the desktop and sideloaded editions: it names the feature that needs
/// premium and offers the premium offers. Closed without the upgrade, the flow goes on only where the
/// feature itself allows it (ContinueOnCancel); after the upgrade the caller asks the locker again.
/// </summary>
public class LockedFeatureDialogViewModel : BindableBase, IContinuable
{
    private readonly IUpgrader upgrader;
    private readonly TriggeredBySource triggeredBy;
    private bool isUpgradeChosen;

    public LockedFeatureDialogViewModel(IUpgrader upgrader, IDialogsService dialogsService, LockedFeatureViewModel lockedFeature,
        IGA4Analytics ga4Analytics, bool isTrialAvailable, TriggeredBySource triggeredBy, IApplicationMode applicationMode)
    {
        this.upgrader = upgrader;
        this.triggeredBy = triggeredBy;
        LockedFeature = lockedFeature;
        IsTrialAvailable = isTrialAvailable;
        UpgradeCommand = new DelegateCommand(Upgrade);
    }

    public LockedFeatureViewModel LockedFeature { get; }

    public bool IsTrialAvailable { get; }

    public ICommand UpgradeCommand { get; }

    public bool IsContinued => !isUpgradeChosen && LockedFeature.ContinueOnCancel;

    public Task UpgradeFlow { get; private set; } = Task.CompletedTask;

    private void Upgrade()
    {
        isUpgradeChosen = true;
        UpgradeFlow = upgrader.ShowPremiumOffers(false, LockedFeature.FeatureId, new GA4UserFlowData(LockedFeature.FeatureId, triggeredBy));
    }
}
