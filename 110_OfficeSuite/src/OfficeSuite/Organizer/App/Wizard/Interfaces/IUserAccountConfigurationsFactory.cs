/*
 * Builds one configuration context per account type from the wizard context, in a read-only
 * dictionary keyed by AccountType.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Organizer.App.Wizard.Interfaces;

public interface IUserAccountConfigurationsFactory
{
	IReadOnlyDictionary<AccountType, IAccountConfigurationContext> CreateConfigurations(
		AccountWizardContext context);
}
