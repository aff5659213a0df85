using System;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Threading;

namespace OfficeSuite.Settings
{
    /// <summary>
    /// Adds nothing over SettingsRepository, so it runs no migrations before reads or writes.
    /// </summary>
    public class SingleSignOnSettingsRepository : SettingsRepository, ISingleSignOnSettingsRepository
    {
        public SingleSignOnSettingsRepository(string fileName, Func<string, ICrossProcessEventHandler> crossProcessEventHandlerFactory) : base(fileName, true, crossProcessEventHandlerFactory)
        {
        }
    }
}
