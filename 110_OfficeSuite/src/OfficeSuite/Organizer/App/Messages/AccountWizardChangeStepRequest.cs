/*
 * Message object carrying a target wizard step plus flags for moving forward, requesting advanced
 * settings and requesting that a dialogue be skipped.
 */
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Organizer.App.Messages
{
    public class AccountWizardChangeStepRequest
    {
        public WizardView WizardStep { get; set; }
        public bool IsNext { get; set; }
        public bool IsAdvancedSettingsRequest { get; set; }
        public bool IsSkipDialogueRequested { get; set; }
    }
}
