/*
 * Message whose single flag reports whether the account wizard ended successfully.
 */
namespace OfficeSuite.Organizer.App.Messages
{
    public class AccountWizardFinished
    {
        public bool Successful { get; set; }
    }
}
