/*
 * Exposes application-wide settings, not tied to any account, as typed properties that read and
 * write straight through the injected application settings service. Each getter queries the
 * service and each setter writes to it, with no caching or validation in between. The class
 * converts no dates, so callers must supply UTC values themselves for the properties whose names
 * end in Utc.
 */
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Common;
using System;

namespace OfficeSuite.Mail.Core
{
    internal class MailApplicationSettings : IApplicationSettings
    {
        private readonly IApplicationSettingsService applicationSettingsService;

        public MailApplicationSettings(IApplicationSettingsService applicationSettingsService)
        {
            this.applicationSettingsService = applicationSettingsService;
        }

        /// <summary>
        /// The name ends in Utc but the key, LastSuccessfullMailOperationDateTime, does not; the
        /// value is stored exactly as given.
        /// </summary>
        public DateTime LastSuccessfullMailOperationDateUtc
        {
            get => applicationSettingsService.GetValue<DateTime>(ApplicationSettingsDefinitions.LastSuccessfullMailOperationDateTime);
            set => applicationSettingsService.SetValue<DateTime>(ApplicationSettingsDefinitions.LastSuccessfullMailOperationDateTime, value);
        }

        public DateTime LastSuccessfullCalendarOperationDateUtc
        {
            get => applicationSettingsService.GetValue<DateTime>(ApplicationSettingsDefinitions.LastSuccessfullCalendarOperationDateTime);
            set => applicationSettingsService.SetValue<DateTime>(ApplicationSettingsDefinitions.LastSuccessfullCalendarOperationDateTime, value);
        }

        /// <summary>
        /// The setters below omit the generic argument, which is inferred as bool from value, so
        /// they match the typed getters.
        /// </summary>
        public bool DoNotAskSetDefaultFileAssociations
        {
            get => applicationSettingsService.GetValue<bool>(ApplicationSettingsDefinitions.DoNotAskSetDefaultFileAssociations);
            set => applicationSettingsService.SetValue(ApplicationSettingsDefinitions.DoNotAskSetDefaultFileAssociations, value);
        }

        public bool DoNotAskExpandGroupRecipients
        {
            get => applicationSettingsService.GetValue<bool>(ApplicationSettingsDefinitions.DoNotAskExpandGroupRecipients);
            set => applicationSettingsService.SetValue(ApplicationSettingsDefinitions.DoNotAskExpandGroupRecipients, value);
        }

        public bool DisableConfirmationForCommandExecutionOnGroupItems
        {
            get => applicationSettingsService.GetValue<bool>(ApplicationSettingsDefinitions.DisableConfirmationForCommandExecutionOnGroupItems);
            set => applicationSettingsService.SetValue(ApplicationSettingsDefinitions.DisableConfirmationForCommandExecutionOnGroupItems, value);
        }

        /// <summary>
        /// Only stored and returned here; this class does nothing itself when the value changes.
        /// </summary>
        public bool OfflineMode
        {
            get => applicationSettingsService.GetValue<bool>(ApplicationSettingsDefinitions.OfflineMode);
            set => applicationSettingsService.SetValue(ApplicationSettingsDefinitions.OfflineMode, value);
        }
    }
}
