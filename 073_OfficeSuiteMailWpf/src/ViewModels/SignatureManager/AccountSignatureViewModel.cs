/*
 * Presents one mail account's chosen signatures for new, reply and forward mail, and writes them
 * back to that account's settings. The constructor reads the three stored ids through
 * GetAccountSignature, using 0 when none is stored, the id is unknown or the signature is flagged
 * deleted. It then clears the change flags so that loading does not count as an edit. Each
 * property setter marks its own flag only when the value really changes. Save checks the flags and
 * calls the three per-kind save methods, and each of those writes only for a Premium user whose
 * account still resolves to a mail account.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;
using Prism.Mvvm;
using Account = OfficeSuite.Organizer.Common.Data.Account;

namespace OfficeSuite.Mail.Wpf.ViewModels.SignatureManager
{
    public class AccountSignatureViewModel : BindableBase
    {
        /// <summary>
        /// Dirty flags, one per signature kind. The property setters set them, ResetHasChanges
        /// clears them all, and each per-kind save clears its own flag after a successful write.
        /// </summary>
        private bool hasNewMailSignatureIdChanged = false;
        private bool hasReplySignatureIdChanged = false;
        private bool hasForwardSignatureIdChanged = false;

        /// <summary>
        /// An id of 0 means no signature is assigned for that kind of mail.
        /// </summary>
        private ulong newMailSignatureId;
        private ulong replyMailSignatureId;
        private ulong forwardMailSignatureId;

        private readonly IUserManager userManager;
        private readonly IApplication application;
        private readonly ISignatureService signatureService;

        public AccountSignatureViewModel(
            Account account,
            IUserManager userManager,
            IApplication application,
            ISignatureService signatureService)
        {
            this.userManager = userManager;
            this.application = application;
            this.signatureService = signatureService;

            Account = account;

            Id = account.Id;

            // If the account does not resolve to a mail account, Name stays null, the three ids
            // stay 0 and no flag is set.
            if (application.GetAccount<IMailAccount>(account) is IMailAccount mailAccount)
            {
                Name = mailAccount.MailAddress;

                NewMailSignatureId = GetAccountSignature(AccountSignatureType.New)?.Id ?? 0;
                ReplyMailSignatureId = GetAccountSignature(AccountSignatureType.Reply)?.Id ?? 0;
                ForwardMailSignatureId = GetAccountSignature(AccountSignatureType.Forward)?.Id ?? 0;

                // The three assignments above go through the setters, which set a flag whenever
                // the loaded id differs from 0. Resetting here keeps the loaded values from being
                // saved as edits. For example, a stored reply id of 7 sets
                // hasReplySignatureIdChanged, which is then cleared here.
                ResetHasChanges();
            }
        }

        public Account Account { get; }

        public void Save()
        {
            if (HasChanges())
            {
                SaveNewMailSignatureId();
                SaveReplySignatureId();
                SaveForwardSignatureId();
            }
        }

        public void SaveNewMailSignatureId()
        {
            // The flag is cleared only after the write. For a non-Premium user, or an account that
            // no longer resolves, the change stays pending for a later Save.
            if (hasNewMailSignatureIdChanged && userManager.User.SubscriptionType == SubscriptionType.Premium)
            {
                if (application.GetAccount<IMailAccount>(Account) is IMailAccount mailAccount)
                {
                    mailAccount.Settings.NewMailMessageSignatureId = NewMailSignatureId;
                    hasNewMailSignatureIdChanged = false;
                }
            }
        }

        public void SaveReplySignatureId()
        {
            if (hasReplySignatureIdChanged && userManager.User.SubscriptionType == SubscriptionType.Premium)
            {
                if (application.GetAccount<IMailAccount>(Account) is IMailAccount mailAccount)
                {
                    mailAccount.Settings.ReplyMessageSignatureId = ReplyMailSignatureId;
                    hasReplySignatureIdChanged = false;
                }
            }
        }

        public void SaveForwardSignatureId()
        {
            if (hasForwardSignatureIdChanged && userManager.User.SubscriptionType == SubscriptionType.Premium)
            {
                if (application.GetAccount<IMailAccount>(Account) is IMailAccount mailAccount)
                {
                    mailAccount.Settings.ForwardMessageSignatureId = ForwardMailSignatureId;
                    hasForwardSignatureIdChanged = false;
                }
            }
        }

        public int Id { get; }
        public string Name { get; }

        public ulong NewMailSignatureId
        {
            get => newMailSignatureId;
            // SetProperty returns true only when the value differs, and |= keeps a change marked
            // even if it is later undone. For example, 3 then 5 then 3 still leaves the flag true,
            // so Save writes 3.
            set => hasNewMailSignatureIdChanged |= SetProperty(ref newMailSignatureId, value);
        }

        public ulong ReplyMailSignatureId
        {
            get => replyMailSignatureId;
            set => hasReplySignatureIdChanged |= SetProperty(ref replyMailSignatureId, value);
        }

        public ulong ForwardMailSignatureId
        {
            get => forwardMailSignatureId;
            set => hasForwardSignatureIdChanged |= SetProperty(ref forwardMailSignatureId, value);
        }

        private bool HasChanges()
        {
            return hasNewMailSignatureIdChanged
                || hasReplySignatureIdChanged
                || hasForwardSignatureIdChanged;
        }

        private void ResetHasChanges()
        {
            hasNewMailSignatureIdChanged = false;
            hasReplySignatureIdChanged = false;
            hasForwardSignatureIdChanged = false;
        }

        /// <summary>
        /// Returns null when the account is not a mail account, when the service finds no signature
        /// for the stored id, or when that signature has the Deleted flag.
        /// </summary>
        private Signature GetAccountSignature(AccountSignatureType signatureType)
        {
            // At first, the user does not have a selected signature for this account so
            // the signature is null
            Signature accountSignature = null;

            if (application.GetAccount<IMailAccount>(Account) is IMailAccount mailAccount)
            {
                ulong signatureId;

                if (signatureType == AccountSignatureType.Reply)
                {
                    signatureId = mailAccount.Settings.ReplyMessageSignatureId;
                }
                else if (signatureType == AccountSignatureType.Forward)
                {
                    signatureId = mailAccount.Settings.ForwardMessageSignatureId;
                }
                else
                {
                    signatureId = mailAccount.Settings.NewMailMessageSignatureId;
                }

                // A deleted signature is treated as unassigned, so the account shows id
                // 0 for that kind of mail.
                if (signatureService.Get(signatureId) is { } signature
                    && !signature.Type.HasFlag(SignatureFlags.Deleted))
                {
                    accountSignature = signature;
                }
            }

            return accountSignature;
        }
    }
}
