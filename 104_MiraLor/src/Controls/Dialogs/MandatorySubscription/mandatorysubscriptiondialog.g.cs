namespace MiraLor.Controls.Dialogs.MandatorySubscription {
    
    
    /// <summary>
    /// MandatorySubscriptionDialog
    /// </summary>
    public partial class MandatorySubscriptionDialog : MiraLor.Controls.Dialogs.WizardDialogBase {
        
        public MandatorySubscriptionDialog() {
            InitializeComponent();
        }
    }
}
