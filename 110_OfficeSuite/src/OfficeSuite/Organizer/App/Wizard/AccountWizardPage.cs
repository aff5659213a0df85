/*
 * Pages of the account wizard, from Welcome through the setup pages to Finish.
 */
namespace OfficeSuite.Organizer.App.Wizard;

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
	Finish
}
