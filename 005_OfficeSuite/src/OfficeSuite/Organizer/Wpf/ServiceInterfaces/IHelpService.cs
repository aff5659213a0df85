namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    /// <summary>
    /// Help entry points for the main window and the account wizard.
    /// </summary>
    public interface IHelpService
    {
        /// <summary>
        /// The method to call when help should be shown.
        /// </summary>
        void ShowHelp();

        /// <summary>
        /// The method to call when help should be shown in the account wizard.
        /// </summary>
        void ShowAccountWizardHelp();
    }
}
