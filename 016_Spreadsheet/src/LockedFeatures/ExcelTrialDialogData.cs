namespace Spreadsheet.LockedFeatures
{
    using MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Supplies the features listed in the spreadsheet's trial offer dialog, in the form of the other programs' trial
    /// dialog data: the spreadsheet's locked features, a row for each of their dialogs' titles (features that share a
    /// dialog share its row), which the free plan lacks.
    /// </summary>
    public class ExcelTrialDialogData : ITrialDialogData
    {
        public IEnumerable<AppItemBase> Features { get; } = new ExcelLockedFeatures(new ExcelRelatedFeatures()).Features
            .Select(feature => feature.FeatureName).Distinct().Select(title => new AppFeature(title)).ToList();
    }
}
