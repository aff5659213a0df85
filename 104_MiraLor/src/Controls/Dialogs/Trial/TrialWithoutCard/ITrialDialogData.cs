/*
 * Supplies the feature items that a trial dialog lists.
 */
using System.Collections.Generic;

namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;

public interface ITrialDialogData
{
    IEnumerable<AppItemBase> Features { get; }
}
