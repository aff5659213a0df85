/*
 * Base for settings that can be loaded and saved. Subclasses supply Load and Save, and the
 * constructor keeps the settings service it is given.
 */
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Organizer.Core
{
    public abstract class ApplicationSettings : ILoadable, ISaveable
    {
        private readonly IApplicationSettingsService mailClientSettingsService;

        protected ApplicationSettings(IApplicationSettingsService mailClientSettingsService)
        {
            this.mailClientSettingsService = mailClientSettingsService;
        }

        public abstract void Load();

        public abstract void Save();
    }
}
