/*
 * Asks the account wizard to move to a given step, with flags qualifying the request.
 */
namespace OfficeSuite.Organizer.App.Messages;

public class AccountWizardChangeStepRequest
{
    public OfficeSuite.Organizer.Wpf.Core.WizardView WizardStep { get; set; }

    public bool IsNext { get; set; }

    public bool IsAdvancedSettingsRequest { get; set; }

    public bool IsSkipDialogueRequested { get; set; }
}
