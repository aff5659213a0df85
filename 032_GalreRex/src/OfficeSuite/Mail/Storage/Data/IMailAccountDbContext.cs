using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.RepositoryInterfaces;
using OfficeSuite.Organizer.Data;
using System.IO;

namespace OfficeSuite.Mail.Storage.Data
{
    public interface IMailAccountDbContext : IDataContext
    {
        IMailMessageSummaryRepository MailMessageSummaries { get; }

        IMailMessagePartRepository MailMessageParts { get; }

        IMailMessageSummaryAddressRepository MailMessageAddresses { get; }

        IFolderRepository Folders { get; }

        IMailOperationRepository MailOperations { get; }

        IMailAddressRepository MailAddresses { get; }

        IMailMessageSummaryMetadataRepository MailMessageSummaryMetadatas { get; }

        void ExecuteSqlWithPragma(string pragmaBeforeSql, string sqlMigration, string pragmaAfterSql);

        bool HasHtmlBodyPart(ulong messageId);

        /// <summary>
        /// Stores the part row and its encoded header and body as one call; the body stream may be
        /// null for a part without body content.
        /// </summary>
        void SavePartWithBodyAndHeader(MailMessagePart messagePart, Stream encodedHeaderStream,
            Stream encodedBodyStream);

        bool AllPartsHaveContent(IEnumerable<ulong> partIds);
        
        void ExecuteWalCheckpoint();

        void DeleteAllMessagePartsWithoutSummaryId(bool deleteMailMessageParts);
    }
}
