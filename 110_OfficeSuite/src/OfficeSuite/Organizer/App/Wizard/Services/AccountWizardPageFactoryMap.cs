/*
 * Maps each account-wizard page to the delegate that builds its view model from the shared wizard
 * context. The constructor receives one factory per page, eight in all, and stores them in a
 * dictionary keyed by page. TryGetPageFactory is the only lookup, so a page without an entry, such
 * as None, yields false and a null factory.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Framework.Wpf.Wizard.Services;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages;

namespace OfficeSuite.Organizer.App.Wizard.Services
{
	internal class AccountWizardPageFactoryMap : IWizardPageFactoryMap<AccountWizardPage, AccountWizardContext>
	{
		private readonly Dictionary<AccountWizardPage, Func<AccountWizardContext, WizardPage<AccountWizardPage, AccountWizardContext>>> pageFactoryMap;

		public AccountWizardPageFactoryMap(Func<AccountWizardContext, WelcomePage> welcomePageViewModelFactory, Func<AccountWizardContext, ManualSetupPage> manualSetupPageViewModelFactory, Func<AccountWizardContext, ChooseKnownServerPage> chooseKnownServerPageViewmodelFactory, Func<AccountWizardContext, AutomaticSetupPage> automaticSetupPageViewModelFactory, Func<AccountWizardContext, OAuthSetupPage> oAuthSetupPageViewModelFactory, Func<AccountWizardContext, DisplayNameOnlyPage> displayNameOnlyPageViewModelFactory, Func<AccountWizardContext, CalendarCredentialsPage> calendarCredentialsPageViewModelFactory, Func<AccountWizardContext, FinishPage> finishPageViewModelFactory)
		{
			// Each typed factory, for example one returning WelcomePage, fits the common
			// WizardPage delegate type through Func's return-type covariance, which holds because
			// the page types are reference types deriving from WizardPage. Every key appears once
			// here; a repeated key in this initializer would throw ArgumentException during
			// construction.
			pageFactoryMap = new Dictionary<AccountWizardPage, Func<AccountWizardContext, WizardPage<AccountWizardPage, AccountWizardContext>>>
			{
				{
					AccountWizardPage.Welcome,
					welcomePageViewModelFactory
				},
				{
					AccountWizardPage.ManualSetup,
					manualSetupPageViewModelFactory
				},
				{
					AccountWizardPage.ChooseKnownServer,
					chooseKnownServerPageViewmodelFactory
				},
				{
					AccountWizardPage.AutomaticSetup,
					automaticSetupPageViewModelFactory
				},
				{
					AccountWizardPage.OAuthSetup,
					oAuthSetupPageViewModelFactory
				},
				{
					AccountWizardPage.DisplayNameOnly,
					displayNameOnlyPageViewModelFactory
				},
				{
					AccountWizardPage.CalendarCredentials,
					calendarCredentialsPageViewModelFactory
				},
				{
					AccountWizardPage.Finish,
					finishPageViewModelFactory
				}
			};
		}

		public bool TryGetPageFactory(AccountWizardPage page, out Func<AccountWizardContext, WizardPage<AccountWizardPage, AccountWizardContext>> pageFactory)
		{
			return pageFactoryMap.TryGetValue(page, out pageFactory);
		}
	}
}
