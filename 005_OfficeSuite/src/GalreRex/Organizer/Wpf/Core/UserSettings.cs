/*
 * Persists one user preference, whether to skip confirming a permanent delete of a message,
 * through the settings service passed in. Load copies the stored flag into the property, and Save
 * writes the property back.
 */
using GalreRex.Organizer.Core;
using GalreRex.Organizer.Core.ServiceInterfaces;
using GalreRex.Organizer.Wpf.Core;
using MailApplicationSettingsDefinitions = GalreRex.Organizer.Common.ApplicationSettingsDefinitions;

namespace GalreRex.Organizer.Wpf.Core
{
    public class UserSettings : ApplicationSettings, IUserSettings
    {
        /// <summary>
        /// Kept here as well as passed to the base, so Load and Save can read and write the flag.
        /// </summary>
        private readonly IApplicationSettingsService mailClientSettingsService;

        public UserSettings(IApplicationSettingsService mailClientSettingsService) : base(mailClientSettingsService)
        {
            this.mailClientSettingsService = mailClientSettingsService;
        }

        public bool SkipConfirmPermanentDeleteOfMessage { get; set; }

        public override void Load()
        {
            SkipConfirmPermanentDeleteOfMessage = mailClientSettingsService.GetValue<bool>(MailApplicationSettingsDefinitions.SkipConfirmPermanentDelete);
        }

        public override void Save()
        {
            mailClientSettingsService.SetValue(MailApplicationSettingsDefinitions.SkipConfirmPermanentDelete, SkipConfirmPermanentDeleteOfMessage);
        }
    }
}
