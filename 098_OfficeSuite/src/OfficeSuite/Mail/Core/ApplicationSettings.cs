/*
 * Abstract base for settings that can be loaded and saved. Subclasses supply the Load and Save
 * logic, while the constructor keeps the settings service passed in.
 */
namespace OfficeSuite.Mail.Core
{
    using Common;
    using OfficeSuite.Organizer.Common.Interfaces;
    using Organizer.Core.ServiceInterfaces;

    public abstract class ApplicationSettings : ILoadable, ISaveable
    {
        private readonly IApplicationSettingsService mailClientSettingsService;

        public ApplicationSettings(IApplicationSettingsService mailClientSettingsService)
        {
            this.mailClientSettingsService = mailClientSettingsService;
        }

        public abstract void Load();

        public abstract void Save();

    }
}
