/*
 * Passes its arguments unchanged to the logging base and adds only the ISharedSettingsRepository
 * contract to that behaviour.
 */
using System;
using QuareFen.Core.Contracts;
using QuareFen.Threading;

namespace OfficeSuite.Settings;

public class SharedSettingsRepository : SettingsRepositoryWithErrorLogging, ISharedSettingsRepository
{
	public SharedSettingsRepository(string fileName, Func<string, Owned<ICrossProcessEventHandler>> crossProcessEventHandlerFactory)
		: base(fileName, crossProcessEventHandlerFactory)
	{
	}
}
