/*
 * Resolves the signature text for an account and a message kind. Premium subscribers get the
 * signature set on their mail account for new mail, replies or forwards. Every other subscription
 * type gets the system default signature. An unknown account, an account that is not a mail
 * account, or a missing or deleted signature ends as an empty string, because null is turned into
 * empty on return.
 */
using System.Linq;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.MailEditor;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Enums;
using Account = OfficeSuite.Organizer.Common.Data.Account;

namespace OfficeSuite.Mail.Wpf.Core
{
    public class SignatureProvider : ISignatureProvider
    {
        private readonly IApplication application;
        private readonly ISignatureService signatureService;
        private readonly IUserManager userManager;

        public SignatureProvider(
             IApplication application,
             ISignatureService signatureService,
             IUserManager userManager)
        {
            this.application = application;
            this.signatureService = signatureService;
            this.userManager = userManager;
        }

        public string GetSignature(string accountGuid, AccountSignatureType signatureType)
        {
            string signatureContent = null;
            if (userManager.User.SubscriptionType == SubscriptionType.Premium)
            {
                signatureContent = this.GetAccountSignatureContent(accountGuid, signatureType);
            }
            else
            {
                signatureContent = this.GetDefaultSignatureContent();
            }

            // Callers get an empty string instead of null when no signature is found.
            return signatureContent ?? string.Empty;
        }

        private string GetAccountSignatureContent(string accountGuid, AccountSignatureType signatureType)
        {
            string signatureContent = null;
            // The account is matched by Guid; when none matches, FirstOrDefault gives the default
            // and nothing is looked up.
            var account = this.application.UserAccounts.FirstOrDefault(acc => acc.Guid == accountGuid);

            if (account != default(Account))
            {
                var mailAccount = this.application.GetAccount<IMailAccount>(account);
                if (mailAccount != null)
                {
                    ulong signatureID;
                    // Reply and Forward map to their own ids; any other signature type uses
                    // NewMailMessageSignatureId.
                    if (signatureType == AccountSignatureType.Reply)
                        signatureID = mailAccount.Settings.ReplyMessageSignatureId;
                    else if (signatureType == AccountSignatureType.Forward)
                        signatureID = mailAccount.Settings.ForwardMessageSignatureId;
                    else
                        signatureID = mailAccount.Settings.NewMailMessageSignatureId;

                    Signature signature = this.signatureService.Get(signatureID);
                    // A signature that Get still returns but that carries the Deleted flag counts
                    // as absent, so no content is read for it.
                    if (signature != null && !signature.Type.HasFlag(SignatureFlags.Deleted))
                    {
                        signatureContent = this.signatureService.GetContent(signatureID);
                    }
                }
            }

            return signatureContent;
        }

        private string GetDefaultSignatureContent()
        {
            string signatureContent = null;
            Signature defaultSignature = this.signatureService.GetSystemDefaultSignature();
            if (defaultSignature != null)
            {
                signatureContent = this.signatureService.GetContent(defaultSignature.Id);
            }

            return signatureContent;
        }
    }
}
