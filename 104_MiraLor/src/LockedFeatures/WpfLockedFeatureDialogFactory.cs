/*
 * Builds the window for the locked-feature dialog: each Create call pairs a new
 * LockedFeatureDialog with a new LockedFeatureDialogViewModel made from the injected services and
 * the given feature, and LockedFeaturesDialogService then sets its owner and shows it.
 */
using MiraLor.Controls.Dialogs.Trial.TrialAvailability;
using MiraLor.DialogServices;
using MiraLor.AppMode;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils.Analytics;
using MiraLor.Wpf.Controls.Controls.Dialogs;

namespace MiraLor.LockedFeatures;

public class WpfLockedFeatureDialogFactory : ILockedFeatureDialogFactory
{
	private readonly IGA4Analytics ga4Analytics;
	private readonly ITrialAvailability trialAvailability;
    private readonly IDialogsService dialogsService;
    private readonly IApplicationMode applicationMode;
    private readonly IUpgrader upgrader;

    public WpfLockedFeatureDialogFactory(IGA4Analytics ga4Analytics, ITrialAvailability trialAvailability,
        IDialogsService dialogsService, IApplicationMode applicationMode, IUpgrader upgrader)
	{
		this.ga4Analytics = ga4Analytics;
        this.trialAvailability = trialAvailability;
        this.dialogsService = dialogsService;
        this.applicationMode = applicationMode;
        this.upgrader = upgrader;
    }

	public TileWindow Create(LockedFeatureViewModel lockedFeature, TriggeredBySource triggeredBy)
	{
        // Trial availability is read on each call, so each dialog gets the value current when it
        // is created.
        var lockedFeatureDialogViewModel = new LockedFeatureDialogViewModel(upgrader, dialogsService, lockedFeature, ga4Analytics,
            trialAvailability.IsTrialAvailable, triggeredBy, applicationMode);

        return new LockedFeatureDialog {DataContext = lockedFeatureDialogViewModel};
    }
}
