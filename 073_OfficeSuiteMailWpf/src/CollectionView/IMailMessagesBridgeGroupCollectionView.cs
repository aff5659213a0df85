/*
 * A collection view of mail summaries that can also apply a flag change to one message, select a
 * message by account and id, and enumerate the message view models.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.CollectionView;

namespace OfficeSuite.Mail.Wpf.CollectionView
{
	internal interface IMailMessagesBridgeGroupCollectionView : IEntityCollectionView<MailMessageSummaryLight>
	{
		void UpdateMessage(Account account, int messageId, MailMessageFlags flags, int modifiedFlagsBits, ClientFlags clientFlags);
		void SetSelectedItemId(Account account, int messageId);
		IEnumerator<MailMessageSummaryViewModel> GetDataEnumerator();
	}
}
