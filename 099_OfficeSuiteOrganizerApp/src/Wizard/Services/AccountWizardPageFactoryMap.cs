/*
 * Holds the lookup from each account wizard page to the factory that builds its view model from
 * the shared wizard context. The constructor receives one factory per page and stores all nine in
 * a dictionary keyed by page. The wizard framework then calls TryGetPageFactory for the page it is
 * moving to and invokes the factory with the context.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Framework.Wpf.Wizard.Services;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages;

namespace OfficeSuite.Organizer.App.Wizard.Services;

internal class AccountWizardPageFactoryMap : IWizardPageFactoryMap<AccountWizardPage, AccountWizardContext>
{
	private readonly Dictionary<AccountWizardPage, Func<AccountWizardContext, WizardPage<AccountWizardPage, AccountWizardContext>>> pageFactoryMap;

	public AccountWizardPageFactoryMap(Func<AccountWizardContext, WelcomePage> welcomePageViewModelFactory, Func<AccountWizardContext, ManualSetupPage> manualSetupPageViewModelFactory, Func<AccountWizardContext, ChooseKnownServerPage> chooseKnownServerPageViewmodelFactory, Func<AccountWizardContext, AutomaticSetupPage> automaticSetupPageViewModelFactory, Func<AccountWizardContext, OAuthSetupPage> oAuthSetupPageViewModelFactory, Func<AccountWizardContext, DisplayNameOnlyPage> displayNameOnlyPageViewModelFactory, Func<AccountWizardContext, CalendarCredentialsPage> calendarCredentialsPageViewModelFactory, Func<AccountWizardContext, FinishPage> finishPageViewModelFactory, Func<AccountWizardContext, ExchangeSetupPage> exchangeSetupPageViewModelFactory)
	{
		// Delegate covariance lets each page-specific factory be stored as a factory of the
		// general wizard page type.
		pageFactoryMap = new Dictionary<AccountWizardPage, Func<AccountWizardContext, WizardPage<AccountWizardPage, AccountWizardContext>>>
		{
			{ AccountWizardPage.Welcome, welcomePageViewModelFactory },
			{ AccountWizardPage.ManualSetup, manualSetupPageViewModelFactory },
			{ AccountWizardPage.ChooseKnownServer, chooseKnownServerPageViewmodelFactory },
			{ AccountWizardPage.AutomaticSetup, automaticSetupPageViewModelFactory },
			{ AccountWizardPage.OAuthSetup, oAuthSetupPageViewModelFactory },
			{ AccountWizardPage.DisplayNameOnly, displayNameOnlyPageViewModelFactory },
			{ AccountWizardPage.CalendarCredentials, calendarCredentialsPageViewModelFactory },
			{ AccountWizardPage.Finish, finishPageViewModelFactory },
			{ AccountWizardPage.ExchangeSetup, exchangeSetupPageViewModelFactory }
		};
	}

	/// <summary>
	/// Returns false with a null factory for any page not in the map, such as None.
	/// </summary>
	public bool TryGetPageFactory(AccountWizardPage page, out Func<AccountWizardContext, WizardPage<AccountWizardPage, AccountWizardContext>> pageFactory)
	{
		return pageFactoryMap.TryGetValue(page, out pageFactory);
	}
}
