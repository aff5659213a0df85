/*
 * Passes its arguments unchanged to the logging base and adds only the IDialogSettingsRepository
 * contract to that behaviour.
 */
using System;
using QuareFen.Core.Contracts;
using QuareFen.Threading;

namespace OfficeSuite.Settings;

public class DialogSettingsRepository : SettingsRepositoryWithErrorLogging, IDialogSettingsRepository
{
	public DialogSettingsRepository(string fileName, Func<string, Owned<ICrossProcessEventHandler>> crossProcessEventHandlerFactory)
		: base(fileName, crossProcessEventHandlerFactory)
	{
	}
}
