/*
 * Decides the account wizard's navigation from the current page and the shared context.
 * GetNextPage and GetPreviousPage return None where no move applies, and the backward routes
 * follow the forward ones; for example, AutomaticSetup returns to ChooseKnownServer only when the
 * server was picked there. Finish is the last page. However, a pending explicit calendar account
 * sends the user from Finish on to CalendarCredentials and blocks finishing.
 */
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Organizer.App.Wizard;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.App.Wizard.Services;

public class AccountWizardPageStrategy : IWizardPageStrategy<AccountWizardPage, AccountWizardContext>
{
	public AccountWizardPage GetNextPage(AccountWizardPage current, AccountWizardContext context)
	{
		AccountWizardPage result = AccountWizardPage.None;
		switch (current)
		{
		// Conditions are checked in order: manual setup wins over OAuth, and an unknown server
		// goes to ChooseKnownServer before the on-premise Exchange check is reached.
		case AccountWizardPage.Welcome:
			if (context.ManualSetup)
			{
				result = AccountWizardPage.ChooseKnownServer;
			}
			else if (context.IsOAuth)
			{
				result = AccountWizardPage.OAuthSetup;
			}
			else if (!context.IsKnownServer)
			{
				result = AccountWizardPage.ChooseKnownServer;
			}
			else if (context.ServerProviderType == ServerProviderType.OnPremiseExchange)
			{
				result = AccountWizardPage.ExchangeSetup;
			}
			else
			{
				result = AccountWizardPage.AutomaticSetup;
			}
			break;
		case AccountWizardPage.ManualSetup:
			if (string.IsNullOrEmpty(context.MailPersonalData.DisplayName))
			{
				result = AccountWizardPage.DisplayNameOnly;
			}
			else
			{
				result = AccountWizardPage.Finish;
			}
			break;
		case AccountWizardPage.ChooseKnownServer:
			if (context.IsOAuth)
			{
				result = AccountWizardPage.OAuthSetup;
			}
			else if (context.ServerProviderType == ServerProviderType.OnPremiseExchange)
			{
				result = AccountWizardPage.ExchangeSetup;
			}
			else
			{
				result = AccountWizardPage.AutomaticSetup;
			}
			break;
		case AccountWizardPage.OAuthSetup:
			result = AccountWizardPage.Finish;
			break;
		case AccountWizardPage.AutomaticSetup:
			// An unknown server of provider type Other, or manual setup, leads to the full manual
			// page; otherwise calendar credentials are asked for only when the calendar explicitly
			// requires them.
			if ((!context.IsKnownServer && context.ServerProviderType == ServerProviderType.Other) || context.ManualSetup)
			{
				result = AccountWizardPage.ManualSetup;
			}
			else if (context.CalendarPersonalData.RequiresExplicitCredentials)
			{
				result = AccountWizardPage.CalendarCredentials;
			}
			else
			{
				result = AccountWizardPage.Finish;
			}
			break;
		case AccountWizardPage.ExchangeSetup:
			result = AccountWizardPage.Finish;
			break;
		case AccountWizardPage.DisplayNameOnly:
		case AccountWizardPage.CalendarCredentials:
			result = AccountWizardPage.Finish;
			break;
		// Finish normally has no next page; it continues only when an explicit calendar account is
		// to be added.
		case AccountWizardPage.Finish:
			if (context.AddExplicitCalendarAccount)
			{
				result = AccountWizardPage.CalendarCredentials;
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// Welcome and Finish have no case here, so they return None.
	/// </summary>
	public AccountWizardPage GetPreviousPage(AccountWizardPage current, AccountWizardContext context)
	{
		AccountWizardPage result = AccountWizardPage.None;
		switch (current)
		{
		case AccountWizardPage.ManualSetup:
			result = AccountWizardPage.AutomaticSetup;
			break;
		case AccountWizardPage.ChooseKnownServer:
			result = AccountWizardPage.Welcome;
			break;
		case AccountWizardPage.OAuthSetup:
			if (context.IsServerManuallySelected)
			{
				result = AccountWizardPage.ChooseKnownServer;
			}
			else
			{
				result = AccountWizardPage.Welcome;
			}
			break;
		case AccountWizardPage.AutomaticSetup:
			if (context.IsServerManuallySelected)
			{
				result = AccountWizardPage.ChooseKnownServer;
			}
			else
			{
				result = AccountWizardPage.Welcome;
			}
			break;
		case AccountWizardPage.DisplayNameOnly:
			result = AccountWizardPage.ManualSetup;
			break;
		case AccountWizardPage.CalendarCredentials:
			// CalendarCredentials is reached either from Finish, for an explicit calendar account,
			// or from AutomaticSetup, so going back follows the same flag.
			if (context.AddExplicitCalendarAccount)
			{
				result = AccountWizardPage.Finish;
			}
			else
			{
				result = AccountWizardPage.AutomaticSetup;
			}
			break;
		case AccountWizardPage.ExchangeSetup:
			// Mirrors GetNextPage: only a detected Exchange provider without manual setup reaches
			// ExchangeSetup directly from Welcome; one picked on ChooseKnownServer goes back there.
			if (context.ManualSetup || context.IsServerManuallySelected)
			{
				result = AccountWizardPage.ChooseKnownServer;
			}
			else
			{
				result = AccountWizardPage.Welcome;
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// IsLastPage is true on Finish whatever the context, while finishing also requires that no
	/// explicit calendar account is pending.
	/// </summary>
	public bool CanFinish(AccountWizardPage current, AccountWizardContext context)
	{
		return current == AccountWizardPage.Finish && !context.AddExplicitCalendarAccount;
	}

	public bool IsLastPage(AccountWizardPage current)
	{
		return current == AccountWizardPage.Finish;
	}
}
