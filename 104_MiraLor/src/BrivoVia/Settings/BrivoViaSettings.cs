/*
 * Takes a shared settings repository through its constructor and keeps it in a read-only field for
 * the life of the instance.
 */
using OfficeSuite.Settings;

namespace MiraLor.BrivoVia.Settings
{
    public class BrivoViaSettings
    {
        private readonly ISharedSettingsRepository officeSuiteSettingsRepository;

        public BrivoViaSettings(ISharedSettingsRepository officeSuiteSettingsRepository)
        {
            this.officeSuiteSettingsRepository = officeSuiteSettingsRepository;
        }
    }
}
