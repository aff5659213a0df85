using OfficeSuite.DependencyInjection;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;
using System.IO;
using System.Linq;

namespace OfficeSuite.Mail.Core.Services
{
	/// <summary>
	/// Registered as the ITranslationDataService implementation; each message keeps at most one
	/// translation row, keyed by its summary id.
	/// </summary>
	[Injectable<ITranslationDataService>]
	internal class TranslationDataService : ITranslationDataService
	{
		private readonly IMailAccountPartContentDbContext mailAccountPartContentDbContext;

		public TranslationDataService(IMailAccountPartContentDbContext mailAccountPartContentDbContext)
		{
			this.mailAccountPartContentDbContext = mailAccountPartContentDbContext;
		}

		/// <summary>
		/// Checks if a message has an active translation.
		/// </summary>     
		/// <remarks>
		/// We use all necessary fields here, in order to be covered by the MailMessageContentTranslation2_FK_ActiveSummary 
		/// index. If any field is missing, then the translation2 table will get scanned and the operation will be slow.
		/// </remarks>
		/// <param name="messageId">The id of the message to be checked.</param>
		/// <returns><c>true</c> if there is an active translation, otherwise <c>false</c>.</returns>
		public bool HasActiveTranslation(ulong messageId) =>
			mailAccountPartContentDbContext.MailMessageContentTranslations
					.FindPartial(MailMessageContentTranslationColumn.SummaryId, messageId, [
						MailMessageContentTranslationColumn.IsActive, MailMessageContentTranslationColumn.Id
					]).Where(t => t.IsActive).Any();

		public MailMessageContentTranslation2? GetTranslation(ulong messageId) =>
			mailAccountPartContentDbContext.MailMessageContentTranslations
					.Find(MailMessageContentTranslationColumn.SummaryId, messageId).FirstOrDefault();

		/// <summary>
		/// Writes the whole update in one transaction, so the row, its blob size and its bytes are
		/// committed together or not at all.
		/// </summary>
		public void SaveTranslatedContent(ulong messageId, string language, string subject, string content)
		{
			using Transaction transaction = mailAccountPartContentDbContext.BeginTransaction();
			{
				using var contentStream = new MemoryStream();
				var streamWriter = new StreamWriter(contentStream);
				streamWriter.Write(content);
				streamWriter.Flush();
				// Rewinds so the later copy starts at the first byte; without it the copy would
				// write nothing.
				contentStream.Position = 0;
				var active = true;

				// Reuses the existing row instead of inserting a second translation for the same
				// message.
				var translation = GetTranslation(messageId);
				if (translation != null)
				{
					translation.Language = language;
					translation.IsActive = active;// Update an existing translation.
					translation.Subject = subject;
					mailAccountPartContentDbContext.MailMessageContentTranslations.Update(translation);
					// Resizes the content blob to the new length before writing, because the
					// writable stream cannot grow past the size reserved here.
					mailAccountPartContentDbContext.MailMessageContentTranslations.UpdateZeroBlob(
						 MailMessageContentTranslationColumn.SummaryId, messageId, contentStream.Length);
				}
				else
				{
					// Insert a new translation. It must have enough space in the content column to write a stream with the corresponding length.
					translation = new MailMessageContentTranslation2
					{
						SummaryId = messageId,
						Language = language,
						IsActive = active,
						Subject = subject,
					};
					mailAccountPartContentDbContext.MailMessageContentTranslations.InsertZeroBlob(
							translation, contentStream.Length);
				}

				// Copy the content stream to the content column after it has enough space to fit the entire stream.
				mailAccountPartContentDbContext.MailMessageContentTranslations.OpenWriteableStream(
						MailMessageContentTranslationColumn.SummaryId, messageId, stream => contentStream.CopyTo(stream));
				// Nothing is committed before this line; an exception in any step above leaves the
				// stored translation unchanged.
				transaction.Commit();
			}
		}

		/// <summary>
		/// Returns false when there is no translation or it is already inactive, so callers can
		/// tell whether anything changed.
		/// </summary>
		public bool DeactivateTranslation(ulong messageId)
		{
			var success = false;
			var translation = GetTranslation(messageId);
			if (translation?.IsActive == true)
			{
				translation.IsActive = false;
				mailAccountPartContentDbContext.MailMessageContentTranslations.Update(translation);
				success = true;
			}

			return success;
		}

		/// <summary>
		/// Returns false only for a null translation; an already active one is still written back
		/// and reported as true.
		/// </summary>
		public bool ActivateTranslation(MailMessageContentTranslation2? translation)
		{
			var success = false;
			if (translation != null)
			{
				translation.IsActive = true;
				mailAccountPartContentDbContext.MailMessageContentTranslations.Update(translation);
				success = true;
			}

			return success;
		}

		/// <summary>
		/// Returns null when the read callback never runs, so a null result means no content was
		/// read for this message.
		/// </summary>
		public string? ReadTranslatedContent(ulong messageId)
		{
			string? content = null;
			mailAccountPartContentDbContext.MailMessageContentTranslations.OpenReadOnlyStream(
					MailMessageContentTranslationColumn.SummaryId, messageId, stream =>
					{
						using var reader = new StreamReader(stream);
						content = reader.ReadToEnd();
					});

			return content;
		}
	}
}
