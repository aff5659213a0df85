/*
 * Passes the file name and cross-process event handler factory unchanged to the logging base,
 * adding only the IApplicationSettingsRepository contract.
 */
using System;
using QuareFen.Core.Contracts;
using QuareFen.Threading;

namespace OfficeSuite.Settings;

public class ApplicationSettingsRepository : SettingsRepositoryWithErrorLogging, IApplicationSettingsRepository
{
	public ApplicationSettingsRepository(string fileName, Func<string, Owned<ICrossProcessEventHandler>> crossProcessEventHandlerFactory)
		: base(fileName, crossProcessEventHandlerFactory)
	{
	}
}
