/*
 * Edits an account's display name, reply-to address and the append-to-sent-folder setting through
 * change-tracked fields. LoadAsync must run before the properties are read: it wraps the mail
 * account's current values, registers a writer lambda for each with the SourceUpdater, and adds
 * the validation rules. UpdateSourceAsync hands the save over to the SourceUpdater. The lambdas
 * then copy the current property values onto the mail account that the constructor fetched.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Presentation.Settings;
using OfficeSuite.Framework.Wpf.Validation;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Utils;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Mail.Core;

namespace OfficeSuite.Organizer.App.ViewModels.AccountSettings
{
    public class GeneralSettingsViewModel : ValidationSettingsViewModelBase
    {
        private readonly SourceUpdater sourceUpdater = new SourceUpdater();
        private readonly Account account;
        private readonly IApplication application;
        private readonly ILocalizationService localization;
        private readonly IMailAccount mailAccount;

        private ChangeTracking<string> displayName;
        private ChangeTracking<string> replyToAddress;
        private ChangeTracking<bool> appendToSentFolder;

        public GeneralSettingsViewModel(Account account, IApplication application, ILocalizationService localization)
        {
            this.account = account;
            this.application = application;
            this.localization = localization;
            // Fetched once, so loading, the read-only properties and the writers all act on the
            // same account object.
            mailAccount = application.GetAccount<IMailAccount>(account);
        }

        public override Task LoadAsync(CancellationToken cancellationToken)
        {
            displayName = new ChangeTracking<string>(mailAccount.DisplayName);
            // The writers read the properties when they run, not values captured here, so the
            // latest edit is what gets written; they ignore the context argument.
            sourceUpdater.Add(displayName, (context, a) =>
            {
                mailAccount.DisplayName = DisplayName;
                return Task.CompletedTask;
            });

            replyToAddress = new ChangeTracking<string>(mailAccount.Settings.ReplyToAddress);
            sourceUpdater.Add(replyToAddress, (context, c) =>
            {
                mailAccount.Settings.ReplyToAddress = ReplyToAddress;
                return Task.CompletedTask;
            });

            appendToSentFolder = new ChangeTracking<bool>(mailAccount.Settings.AppendToSentFolder);
            sourceUpdater.Add(appendToSentFolder, (context, d) =>
            {
                mailAccount.Settings.AppendToSentFolder = AppendToSentFolder;
                return Task.CompletedTask;
            });

            Validation.AddRule(nameof(DisplayName), ValidateNonEmptyString);
            // The reply-to address may stay empty; only text that isn't empty has to be a valid
            // address.
            Validation.AddRule(nameof(ReplyToAddress), ValidateEmailAddressIfNotEmptyString);

            return Task.CompletedTask;
        }

        public string Name => mailAccount.MailAddress;

        public string DisplayName
        {
            get => displayName.Value;
            set => this.ValidateAndSet(Validation, ref displayName.Value, value);
        }

        public string ReplyToAddress
        {
            get => replyToAddress.Value;
            set => this.ValidateAndSet(Validation, ref replyToAddress.Value, value);
        }

        public bool AppendToSentFolder
        {
            get => appendToSentFolder.Value;
            set => this.ValidateAndSet(Validation, ref appendToSentFolder.Value, value);
        }

        public ProtocolType ProtocolType => mailAccount.ProtocolType;

        /// <summary>
        /// True for every protocol except Exchange.
        /// </summary>
        public bool IsAppendToSentFolderAvailable => mailAccount.ProtocolType != ProtocolType.Exchange;

        private IEnumerable<ValidationResult> ValidateNonEmptyString(object value)
        {
            var text = value as string;
            // Null and "" fail with FieldRequired; whitespace such as " " passes, since
            // IsNullOrEmpty doesn't trim.
            if (text == null || string.IsNullOrEmpty(text))
            {
                yield return new ValidationResult(OfficeStrings.FieldRequired);
            }
        }

        private IEnumerable<ValidationResult> ValidateEmailAddressIfNotEmptyString(object value)
        {
            var text = value as string;
            // Empty or null text passes; any other text must pass MailValidation, or the rule
            // yields InvalidEmail.
            if (!string.IsNullOrEmpty(text) && !MailValidation.IsValidEmailAddress(text))
            {
                yield return new ValidationResult(QuareFen.Localization.Resources.SharedStrings.InvalidEmail);
            }
        }

        public override Task UpdateSourceAsync(object context, CancellationToken cancellationToken)
        {
            // The context is passed on unchanged; the writer lambdas ignore it and use the stored
            // mailAccount.
            return sourceUpdater.UpdateSourceAsync(context, cancellationToken);
        }
    }
}
