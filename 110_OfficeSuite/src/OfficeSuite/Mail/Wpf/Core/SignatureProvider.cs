/*
 * Returns the signature text for the account whose Guid matches accountGuid, but only when that
 * account has signatures turned on.
 */
using System.Linq;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.MailEditor;

namespace OfficeSuite.Mail.Wpf.Core
{
    public class SignatureProvider : ISignatureProvider
    {
        private readonly IApplication application;

        public SignatureProvider(IApplication application)
        {
            this.application = application;
        }
        public string GetSignature(string accountGuid)
        {
            // Stays empty when the account is missing, has no mail account, or has UseSignature
            // off.
            var signature = string.Empty;

            // An ordinal, case-sensitive string match. The first matching account wins.
            var account = application.Accounts.FirstOrDefault(acc => acc.Guid == accountGuid);

            if (account != null)
            {
                var mailAccount = application.GetMailAccount(account);
                if (mailAccount != null)
                    if (mailAccount.Settings.UseSignature)
                    {
                        signature = mailAccount.Settings.Signature;
                    }
            }

            return signature;
        }
    }
}
