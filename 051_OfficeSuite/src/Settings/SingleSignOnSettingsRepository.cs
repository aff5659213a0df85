/*
 * Gives a SettingsRepository for one file under the ISingleSignOnSettingsRepository interface,
 * adding no members and passing true and the event handler factory to the base constructor.
 */
using System;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Core.Contracts;
using QuareFen.Threading;

namespace OfficeSuite.Settings
{
    public class SingleSignOnSettingsRepository : SettingsRepository, ISingleSignOnSettingsRepository
    {
        public SingleSignOnSettingsRepository(string fileName, Func<string, Owned<ICrossProcessEventHandler>> crossProcessEventHandlerFactory) : base(fileName, true, crossProcessEventHandlerFactory)
        {
        }
    }
}
