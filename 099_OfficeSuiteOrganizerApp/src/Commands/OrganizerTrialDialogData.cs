/*
 * Exposes a feature list to the trial dialog through the ITrialDialogData contract.
 */
namespace OfficeSuite.Organizer.App.Commands
{
    using MiraLor.Controls.Dialogs.Trial.TrialWithoutCard;
    using System.Collections.Generic;

    public class OrganizerTrialDialogData : ITrialDialogData
    {
        public IEnumerable<AppItemBase> Features { get; }
    }
}
