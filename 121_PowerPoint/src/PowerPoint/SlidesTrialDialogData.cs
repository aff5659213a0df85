using System.Collections.Generic;
using System.Linq;
using MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;

namespace PowerPoint
{
    /// <summary>
    /// The features listed in the presentations program's trial offer dialog, as the spreadsheet's ExcelTrialDialogData
    /// lists its own: the program's locked features, a row for each of their dialogs' titles, which the free plan lacks.
    /// </summary>
    public class SlidesTrialDialogData : ITrialDialogData
    {
        public IEnumerable<AppItemBase> Features { get; } = new PowerpointLockedFeatures().Features
            .Select(feature => feature.FeatureName).Distinct().Select(title => new AppFeature(title)).ToList();
    }
}
