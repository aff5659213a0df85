/*
 * Identifies account wizard pages; values are implicit, so ExchangeSetup numbers after Finish, and
 * inserting a member shifts every later value.
 */
namespace OfficeSuite.Organizer.App.Wizard
{
    public enum AccountWizardPage
    {
        None,
        Welcome,
        ManualSetup,
        DisplayNameOnly,
        ChooseKnownServer,
        OAuthSetup,
        AutomaticSetup,
        CalendarCredentials,
        Finish,
        ExchangeSetup,
    }
}
