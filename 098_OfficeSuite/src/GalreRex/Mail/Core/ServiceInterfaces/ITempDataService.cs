/*
 * Declares temporary message operations. New, prefilled and reply messages are created and
 * identified by int ids, and a message can be deleted. A summary can be loaded with its addresses
 * and parts, and part content read as a file or a stream. RFC 822 parts or EML files can be saved
 * as summaries, and client flags set and cleared on many messages in one call.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Storage.Entities;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace OfficeSuite.Mail.Core.ServiceInterfaces
{
	public interface ITempDataService
	{
		int CreateNewMessage();

		int CreatePrefilledMessage(MailMessageDataContext dataContext);

		int CreateReplyMessage(MailComposeType mailComposeType, int messageId, IMailAccount mailAccount);

		void DeleteMessage(int messageId);

		MailMessageSummary GetWithAddressesAndParts(int messageId);

		Task<FileInfo> GetContentFile(int messagePartId);

		Task<Stream> GetContentStream(int messagePartId);

		Task<IMailMessageSummary> SaveRfc822MessageAsSummary(IMailAccount mailAccount, int partId);

		IMailMessageSummary SaveEmlFileAsSummary(string filePath);

		void UpdateClientFlags(IEnumerable<IMailMessageSummaryLight> messages, ClientFlags flagsToSet, ClientFlags flagsToClear);
	}
}
