/*
 * Holds the feature data shared by the go-premium dialogs: the app items as given, plus free and
 * premium plan features produced once per item by its conversion methods and kept as lists. It
 * also records its construction time for derived classes and exposes a busy flag that only derived
 * classes can set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;
public class GoPremiumWithoutCardDialogBaseViewModel(
    ITrialDialogData trialDialogData) : DialogAware
{
    private bool isBusy;
    public IEnumerable<AppItemBase> AppFeatures { get; } = trialDialogData.Features;
    public IEnumerable<PlanFeatureBase> FreeFeatures { get; } = trialDialogData.Features
        .Select(feature => feature.ToFreePlanFeature()).ToList();

    public IEnumerable<PlanFeatureBase> PremiumFeatures { get; } = trialDialogData.Features
        .Select(feature => feature.ToPremiumPlanFeature()).ToList();
    protected DateTime TimeOfCreationUtc { get; } = DateTime.UtcNow;

    public bool IsBusy
    {
        get => isBusy;
        protected set => SetProperty(ref isBusy, value);
    }
}
