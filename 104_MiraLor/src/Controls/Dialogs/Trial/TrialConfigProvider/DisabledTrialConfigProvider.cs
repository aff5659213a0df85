using System;
using OfficeSuite.TagManager.Trial;

namespace MiraLor.Controls.Dialogs.Trial.TrialConfigProvider;

/// <summary>
/// The trial configuration of an edition that offers no trial (the Microsoft Store's): trials are
/// off and the configuration never changes.
/// </summary>
public class DisabledTrialConfigProvider : ITrialConfigurationProvider
{
    public event EventHandler Changed
    {
        add { }
        remove { }
    }

    public TrialConfiguration GetTrialConfig() => new(false, 0);
}
