/*
 * Gives the trial-without-card configuration and also reports changes through IChangeable.
 */
using MiraLor.TagManager.Providers;
using OfficeSuite.TagManager.Trial;

namespace MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;

public interface ITrialWithoutCardConfigProvider : IChangeable
{
    TrialWithoutCardConfiguration GetTrialWithoutCardConfiguration();
}
