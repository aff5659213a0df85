namespace Spreadsheet.LockedFeatures
{
    using MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;
    using System.Collections.Generic;

    /// <summary>
    /// Supplies the features listed in the spreadsheet's trial offer dialog, in the form of the other programs' trial
    /// dialog data.
    /// </summary>
    public class ExcelTrialDialogData : ITrialDialogData
    {
        public IEnumerable<AppItemBase> Features { get; }
    }
}
