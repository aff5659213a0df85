using MiraLor.TagManager.Providers;
using OfficeSuite.TagManager.Trial;

namespace MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;

/// <summary>
/// The trial configuration that the tag manager serves; Changed is raised when it is replaced.
/// </summary>
public interface ITrialConfigurationProvider : IChangeable
{
    TrialConfiguration GetTrialConfig();
}
