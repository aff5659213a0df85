/*
 * Message reporting that the account wizard ended, and whether successfully.
 */
namespace OfficeSuite.Organizer.App.Messages;

public class AccountWizardFinished
{
    public bool Successful { get; set; }
}
