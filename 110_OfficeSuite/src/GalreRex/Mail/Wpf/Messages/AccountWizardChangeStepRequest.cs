using GalreRex.Mail.Wpf.Core;

namespace GalreRex.Mail.Wpf.Messages
{
    /// <summary>
    /// Asks the account wizard to move one step forward or back and to show the given view.
    /// </summary>
    public class AccountWizardChangeStepRequest
    {
        /// <summary>
        /// Going to be set to view after Back or Next is called.
        /// </summary>
        public WizardView WizardStep { get; set; }

        /// <summary>
        /// Determines whether Next or Back should be called on wizard view model.
        /// </summary>
        public bool IsNext { get; set; }

        /// <summary>
        /// Determines whether advanced settings view model should be view are after changing view.
        /// </summary>
        public bool IsAdvancedSettingsRequest { get; set; }
    }
}
