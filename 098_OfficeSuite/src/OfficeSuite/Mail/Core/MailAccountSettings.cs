/*
 * Exposes one mail account's settings as typed properties, each a direct read or write through the
 * injected account settings service under a key from MailAccountSettingsDefinitions. Nothing is
 * cached here, so every get queries the service and every set writes straight to it. Two reads can
 * therefore differ if something else changes the store in between. The class carries no account
 * identifier, so whichever account the values belong to depends on the service instance it is
 * given.
 */
using OfficeSuite.Mail.Common;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;

namespace OfficeSuite.Mail.Core
{
    internal class MailAccountSettings : IMailAccountSettings
    {
        private readonly IAccountSettingsService accountSettingsService;
        private readonly IUserManager userManager;

        /// <summary>
        /// Neither argument is checked for null; a null settings service would only show up as a
        /// NullReferenceException on the first property access.
        /// </summary>
        public MailAccountSettings(IUserManager userManager, IAccountSettingsService accountSettingsService)
        {
            this.accountSettingsService = accountSettingsService;
            this.userManager = userManager;
        }

        /// <summary>
        /// Stored separately from SaveDraftsMinutes, so turning this off keeps the minute value for
        /// when it is turned back on.
        /// </summary>
        public bool SaveDraftsOn
        {
            get => accountSettingsService.GetValue<bool>(MailAccountSettingsDefinitions.SaveDraftsOn);
            set => accountSettingsService.SetValue<bool>(MailAccountSettingsDefinitions.SaveDraftsOn, value);
        }

        /// <summary>
        /// No range check is made here, so any int, including zero or a negative value, is passed
        /// to the store unchanged.
        /// </summary>
        public int SaveDraftsMinutes
        {
            get => accountSettingsService.GetValue<int>(MailAccountSettingsDefinitions.SaveDraftsMinutes);
            set => accountSettingsService.SetValue<int>(MailAccountSettingsDefinitions.SaveDraftsMinutes, value);
        }

        /// <summary>
        /// The property name differs from its key, LastSyncDateTimeUTC; a rename must keep the key
        /// the same or earlier stored values will no longer be found.
        /// </summary>
        public DateTime LastSyncDateUTC
        {
            get => accountSettingsService.GetValue<DateTime>(MailAccountSettingsDefinitions.LastSyncDateTimeUTC);
            // The generic argument is inferred as DateTime from value, so this stores the same
            // type as the setters that spell it out.
            set => accountSettingsService.SetValue(MailAccountSettingsDefinitions.LastSyncDateTimeUTC, value);
        }

        /// <summary>
        /// Backed by the key CanAppendToSentFolder, not by a key with the property's own name.
        /// </summary>
        public bool AppendToSentFolder
        {
            get => accountSettingsService.GetValue<bool>(MailAccountSettingsDefinitions.CanAppendToSentFolder);
            set => accountSettingsService.SetValue<bool>(MailAccountSettingsDefinitions.CanAppendToSentFolder, value);
        }

        public DateTime AccountCreatedDateUTC
        {
            get => accountSettingsService.GetValue<DateTime>(MailAccountSettingsDefinitions.AccountCreatedDateUTC);
            set => accountSettingsService.SetValue<DateTime>(MailAccountSettingsDefinitions.AccountCreatedDateUTC, value);
        }

        /// <summary>
        /// New, reply and forward signatures are three independent keys, so each kind of message
        /// can use a different signature.
        /// </summary>
        public ulong NewMailMessageSignatureId
        {
            get => accountSettingsService.GetValue<ulong>(MailAccountSettingsDefinitions.NewMailSignatureId);
            set => accountSettingsService.SetValue<ulong>(MailAccountSettingsDefinitions.NewMailSignatureId, value);
        }

        public ulong ReplyMessageSignatureId
        {
            get => accountSettingsService.GetValue<ulong>(MailAccountSettingsDefinitions.ReplySignatureId);
            set => accountSettingsService.SetValue<ulong>(MailAccountSettingsDefinitions.ReplySignatureId, value);
        }

        public ulong ForwardMessageSignatureId
        {
            get => accountSettingsService.GetValue<ulong>(MailAccountSettingsDefinitions.ForwardSignatureId);
            set => accountSettingsService.SetValue<ulong>(MailAccountSettingsDefinitions.ForwardSignatureId, value);
        }

        /// <summary>
        /// Any string, including null or empty, is stored as given; the address format is not
        /// checked here.
        /// </summary>
        public string MailAddress
        {
            get => accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.MailAddress);
            set => accountSettingsService.SetValue<string>(MailAccountSettingsDefinitions.MailAddress, value);
        }

        public string ReplyToAddress
        {
            get => accountSettingsService.GetValue<string>(MailAccountSettingsDefinitions.ReplyToAddress);
            set => accountSettingsService.SetValue<string>(MailAccountSettingsDefinitions.ReplyToAddress, value);
        }

        public DateTime LastSyncDateBeforeResynchronizationUTC
        {
            get => accountSettingsService.GetValue<DateTime>(MailAccountSettingsDefinitions.LastSyncDateBeforeResynchronizationUTC);
            set => accountSettingsService.SetValue(MailAccountSettingsDefinitions.LastSyncDateBeforeResynchronizationUTC, value);
        }
    }
}
