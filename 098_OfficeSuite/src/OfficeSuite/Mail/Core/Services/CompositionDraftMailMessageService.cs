using System.Threading.Tasks;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;

namespace OfficeSuite.Mail.Core.Services
{
    /// <summary>
    /// Saves a message being composed as a draft of the account it is sent from: the message, as the
    /// temporary account holds it once the temporary save has run, is stored in the target account
    /// and put into its Drafts folder, to be synchronised there.
    /// </summary>
    internal class CompositionDraftMailMessageService : CompositionMailMessageService
    {
        private readonly AccountItem accountMessage;
        private readonly Account targetAccount;
        private readonly IApplication application;

        public CompositionDraftMailMessageService(AccountItem accountMessage, Account targetAccount, IApplication application)
        {
            this.accountMessage = accountMessage;
            this.targetAccount = targetAccount;
            this.application = application;
        }

        public override Task<SaveCompositionMailMessageResult> SaveAsync(ICompositionMailMessage compositionMailMessage)
        {
            var sourceAccount = application.GetAccount<IMailAccount>(accountMessage.Account);
            var draftAccount = targetAccount == null ? null : application.GetAccount<IMailAccount>(targetAccount);

            return Task.Run(() =>
            {
                if (sourceAccount == null || draftAccount == null || !sourceAccount.MailMessages.MessageExists((ulong)accountMessage.Id))
                {
                    return new SaveCompositionMailMessageResult(false, null);
                }

                var draft = draftAccount.MailMessages.SaveStreamAsSummary(sourceAccount.MailMessages.GetMimeMessageStream((ulong)accountMessage.Id));
                if (draft == null || draftAccount.MailMessages.MoveToDrafts(draft.Id) == 0)
                {
                    return new SaveCompositionMailMessageResult(false, null);
                }

                return new SaveCompositionMailMessageResult(true, new AccountItem(targetAccount, (int)draft.Id));
            });
        }
    }
}
