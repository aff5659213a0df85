/*
 * Provides fixed welcome-dialog content: a title key, an image name, and three paid-feature
 * entries, each pairing a feature key with a description key.
 */
using System.Collections.Generic;

namespace OfficeSuite.Organizer.App.Commands;

public class OrganizerWelcomeDialogData : MiraLor.Controls.Dialogs.WelcomeOnboarding.IWelcomeDialogData
{
    /// <summary>
    /// A getter-only auto-property initialized once per instance, so repeated reads return the same
    /// WelcomeDialogInfo object.
    /// </summary>
    public MiraLor.Controls.Dialogs.WelcomeOnboarding.WelcomeDialogInfo DialogInfo { get; } =
        new("OrganizerWelcomeOBTitle",
            "OB_Image",
            new List<MiraLor.Controls.Dialogs.WelcomeOnboarding.PaidFeature>
            {
                new ("OrganizerWelcomeOBFeature1", "OrganizerWelcomeOBDescription1"),
                new ("OrganizerWelcomeOBFeature2", "OrganizerWelcomeOBDescription2"),
                new ("OrganizerWelcomeOBFeature3", "OrganizerWelcomeOBDescription3")
            });
}
