/*
 * Decides the account wizard's page order from the current page and flags on the shared context,
 * keeping no state of its own. GetNextPage and GetPreviousPage each return None wherever no move
 * is defined. Finish is both the last page and the only one on which CanFinish is true.
 */
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.App.Wizard.Services
{
	public class AccountWizardPageStrategy : IWizardPageStrategy<AccountWizardPage, AccountWizardContext>
	{
		/// <summary>
		/// Example: on Welcome with ManualSetup false, IsOAuth false and IsKnownServer true, the
		/// next page is AutomaticSetup; with IsKnownServer false it is ChooseKnownServer instead.
		/// Finish and None fall through the switch and give None.
		/// </summary>
		public AccountWizardPage GetNextPage(AccountWizardPage current, AccountWizardContext context)
		{
			AccountWizardPage result = AccountWizardPage.None;
			switch (current)
			{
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
				else
				{
					result = AccountWizardPage.AutomaticSetup;
				}
				break;
			case AccountWizardPage.ManualSetup:
				// A null or empty display name gets its own page before the wizard finishes.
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
				else
				{
					result = AccountWizardPage.AutomaticSetup;
				}
				break;
			case AccountWizardPage.OAuthSetup:
				result = AccountWizardPage.Finish;
				break;
			case AccountWizardPage.AutomaticSetup:
				// Automatic setup leads on only when the server is known or the provider is not
				// Microsoft, and manual setup was not requested. For example, an unknown Microsoft
				// server goes to ManualSetup, as does a known server with ManualSetup set.
				if (context.IsKnownServer || context.ServerProviderType != ServerProviderType.Microsoft)
				{
					if (!context.ManualSetup)
					{
						if (context.CalendarPersonalData.RequiresExplicitCredentials)
						{
							result = AccountWizardPage.CalendarCredentials;
							break;
						}
						result = AccountWizardPage.Finish;
						break;
					}
				}
				result = AccountWizardPage.ManualSetup;
				break;
			case AccountWizardPage.CalendarCredentials:
			case AccountWizardPage.DisplayNameOnly:
				result = AccountWizardPage.Finish;
				break;
			}
			return result;
		}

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
				// Going back from OAuth or automatic setup returns to the server list only if the
				// server was picked there; otherwise it returns to Welcome.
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
				result = AccountWizardPage.AutomaticSetup;
				break;
			case AccountWizardPage.Welcome:
				break;
			}
			return result;
		}

		public AccountWizardPage LastPage => AccountWizardPage.Finish;

		public bool CanFinish(AccountWizardPage current)
		{
			return current == LastPage;
		}
	}
}
