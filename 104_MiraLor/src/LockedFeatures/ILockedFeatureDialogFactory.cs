/*
 * Creates a TileWindow for a locked-feature view model.
 */
using CommunityToolkit.Mvvm.Input;
using QuareFen;
using MiraLor.Localization;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.TagManager;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;

namespace MiraLor.LockedFeatures
{
public interface ILockedFeatureDialogFactory
{
    /// <summary>
    /// If no trigger source is given, DialogBox and AppFlow are combined with a bitwise OR.
    /// </summary>
    TileWindow Create(LockedFeatureViewModel lockedFeature, TriggeredBySource triggeredBy = TriggeredBySource.DialogBox | TriggeredBySource.AppFlow);
}
}
