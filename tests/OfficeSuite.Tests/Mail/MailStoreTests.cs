using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using OfficeSuite.DependencyInjection;
using OfficeSuite.DependencyInjection.UnityAdapter;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;
using Account = OfficeSuite.Organizer.Common.Data.Account;
using MailVisitor = OfficeSuite.Mail.QueryLanguage.Mail.SqlQueryVisitor;

namespace OfficeSuite.Tests.Mail
{
    /// <summary>
    /// The mail store of an account on SQLite files made by the test: migrated by the store's migration services and
    /// opened through the account scope that AddMailStorageOrganizerAccountServices registers.
    /// </summary>
    // CreateApplicationScope sets the process-wide ServiceLocator: these tests share its collection.
    [Collection("ServiceLocator")]
    public class MailStoreTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Account account = new Account(3, "5f0c2d1e-0000-4000-8000-000000000003");

        public MailStoreTests()
        {
            Directory.CreateDirectory(fixture.FileProvider.GetFolderFullPath(account));
            Assert.All(new MailAccountStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest(), r => Assert.True(r.IsSuccessful));
            Assert.All(new MailAccountIndexMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest(), r => Assert.True(r.IsSuccessful));
        }

        public void Dispose() => fixture.Dispose();

        /// <summary>
        /// A fresh account scope, as the program makes one an account: its contexts open the account's files anew.
        /// </summary>
        private OfficeSuite.DependencyInjection.IServiceProvider OpenAccount()
        {
            var application = ServiceScope.CreateApplicationScope();
            application.Services.AddSingleton<ILogger>(fixture.Logger);
            application.Services.AddSingleton<IGlobalSettings>(fixture.Settings);
            application.Services.AddApplicationOrganizerStorageServices();
            return application.CreateChildScope<IOrganizerAccount>(scope =>
            {
                scope.Services.AddSingleton<Account>(account);
                scope.AddMailStorageOrganizerAccountServices();
            });
        }

        private static (Folder Root, Folder Inbox, Folder Archive) CreateFolders(IMailAccountDbContext mail)
        {
            var root = new Folder { Name = "me@example.org", Local = true };
            mail.Folders.Insert(root);
            var inbox = new Folder { Name = "INBOX", ParentFolderId = root.Id, FolderAttributes = MailFolderAttributes.Inbox };
            var archive = new Folder { Name = "Archive", ParentFolderId = root.Id, FolderAttributes = MailFolderAttributes.Archive };
            mail.Folders.Insert(new[] { inbox, archive });
            return (root, inbox, archive);
        }

        private static MailMessageSummary NewMessage(ulong folderId, string subject) => new MailMessageSummary
        {
            FolderId = folderId,
            RemoteFolderId = folderId,
            Subject = subject,
            SenderCache = "John <john@example.org>",
            MessageId = "<" + subject.Replace(' ', '.') + "@example.org>",
            UtcDeliveryDate = new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc),
            Size = 2048,
        };

        [Fact]
        public void MessageWithFolderAndAttachmentIsStoredAndReadBack()
        {
            ulong messageId, inboxId;
            var provider = OpenAccount();
            var mail = provider.GetService<IMailAccountDbContext>();
            var (_, inbox, _) = CreateFolders(mail);
            inboxId = inbox.Id;

            var message = NewMessage(inbox.Id, "quarterly report");
            message.Addresses = new[] { new MailMessageSummaryAddress { Type = MailMessageSummaryAddressTypes.From, Address = "john@example.org", Name = "John" } };
            mail.MailMessageSummaries.Insert(message);
            messageId = message.Id;
            mail.MailMessageAddresses.Insert(message.Addresses.Select(a => { a.SummaryId = messageId; return a; }).ToList());

            var attachment = new MailMessagePart { SummaryId = messageId, ContentDisposition = "attachment", FileName = "report.pdf", ContentMediaType = "application", ContentMediaSubType = "pdf" };
            using (var header = new MemoryStream(Encoding.ASCII.GetBytes("Content-Type: application/pdf\r\n\r\n")))
            using (var body = new MemoryStream(Encoding.ASCII.GetBytes("%PDF-1.4 body")))
            {
                mail.SavePartWithBodyAndHeader(attachment, header, body);
            }

            // Read back through a new account scope, so nothing comes from the caches of the first (a store file is
            // open in one data context at a time).
            mail.Dispose();
            provider.GetService<IMailAccountPartContentDbContext>().Dispose();
            var reopened = OpenAccount();
            var stored = reopened.GetService<IMailAccountDbContext>();
            var summary = stored.MailMessageSummaries.Find(messageId);
            Assert.Equal("quarterly report", summary.Subject);
            Assert.Same(account, summary.Account);
            Assert.Equal(new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc), summary.UtcDeliveryDate);
            Assert.Equal("john@example.org", Assert.Single(stored.MailMessageAddresses.Find(MailMessageSummaryAddressColumn.SummaryId, messageId)).Address);
            Assert.Equal(1ul, stored.Folders.Find(inboxId).UnreadCount);

            summary.MessageParts = stored.MailMessageParts.Find(MailMessagePartColumn.SummaryId, messageId).ToList();
            var part = Assert.Single(summary.Attachments);
            Assert.Equal("report.pdf", part.FileName);
            Assert.Equal(13, part.ContentLength);
            Assert.True(part.Types.HasFlag(MailMessagePartTypes.Attachment));

            string content = null;
            reopened.GetService<IMailAccountPartContentDbContext>().GetBodyAndHeaderStreamReadOnly(part.Id, stream => content = new StreamReader(stream).ReadToEnd());
            Assert.Equal("Content-Type: application/pdf\r\n\r\n%PDF-1.4 body", content);
        }

        [Fact]
        public void FlaggingAndMovingKeepTheFoldersUnreadCounts()
        {
            var mail = OpenAccount().GetService<IMailAccountDbContext>();
            var (_, inbox, archive) = CreateFolders(mail);
            var first = NewMessage(inbox.Id, "first");
            var second = NewMessage(inbox.Id, "second");
            second.RemoteId = "102";
            mail.MailMessageSummaries.Insert(new[] { first, second });
            Assert.Equal(2ul, mail.Folders.Find(inbox.Id).UnreadCount);

            first.SetFlags(MailMessageFlags.Seen | MailMessageFlags.Flagged);
            mail.MailMessageSummaries.Update(first);
            Assert.Equal(1ul, mail.Folders.Find(inbox.Id).UnreadCount);
            Assert.Equal(second.Id, Assert.Single(mail.MailMessageSummaries.GetUnreadMessagesByFolderId(inbox.Id)).Id);

            second.FolderId = archive.Id;
            mail.MailMessageSummaries.Update(second);
            Assert.Equal(0ul, mail.Folders.Find(inbox.Id).UnreadCount);
            Assert.Equal(1ul, mail.Folders.Find(archive.Id).UnreadCount);
            Assert.True(mail.MailMessageSummaries.DoesFolderHasPendingModifications(archive.Id));
            Assert.Equal(new[] { archive.Id, inbox.Id }.OrderBy(id => id), mail.MailMessageSummaries.GetDirtyFolderIds().OrderBy(id => id));

            mail.MailMessageSummaries.ResetMessageFolderIdsToRemote();
            Assert.Equal(inbox.Id, mail.MailMessageSummaries.Find(second.Id).FolderId);
            Assert.Equal(1ul, mail.Folders.Find(inbox.Id).UnreadCount);
            Assert.Equal(0ul, mail.Folders.Find(archive.Id).UnreadCount);
        }

        [Fact]
        public void DeletingAMessageRemovesItAndItsUnreadCount()
        {
            var mail = OpenAccount().GetService<IMailAccountDbContext>();
            var (_, inbox, _) = CreateFolders(mail);
            var message = NewMessage(inbox.Id, "to delete");
            mail.MailMessageSummaries.Insert(message);
            IReadOnlyList<MailMessageSummary> removed = null;
            mail.MailMessageSummaries.RemovedItems += (sender, items) => removed = items;

            mail.MailMessageSummaries.DeleteAllMessageSummariesInFolder(inbox.Id);

            Assert.Null(mail.MailMessageSummaries.Find(message.Id));
            Assert.False(mail.MailMessageSummaries.MessageExists(message.Id));
            Assert.Equal(message.Id, Assert.Single(removed).Id);
            Assert.Equal(0ul, mail.Folders.Find(inbox.Id).UnreadCount);
            Assert.Equal(0ul, mail.MailMessageSummaries.GetCountByFolderId(inbox.Id));
        }

        [Fact]
        public void SearchThroughTheQueryLanguageFindsIndexedMessages()
        {
            var provider = OpenAccount();
            var mail = provider.GetService<IMailAccountDbContext>();
            var (_, inbox, _) = CreateFolders(mail);
            var report = NewMessage(inbox.Id, "quarterly report");
            var lunch = NewMessage(inbox.Id, "lunch");
            lunch.AttachmentsCount = 1;
            mail.MailMessageSummaries.Insert(new[] { report, lunch });

            var index = provider.GetService<IMailAccountIndexDbContext>();
            index.SubjectIndexes.Insert(new[] { new MailMessageSubjectIndex { EntityId = report.Id, Content = report.Subject }, new MailMessageSubjectIndex { EntityId = lunch.Id, Content = lunch.Subject } });
            index.SenderIndexes.Insert(new[] { new MailMessageSenderIndex { EntityId = report.Id, Content = "john@example.org" }, new MailMessageSenderIndex { EntityId = lunch.Id, Content = "mary@example.org" } });

            ulong[] Search(string query) => index.ExecuteGetIdsCommand(new MailVisitor().Visit(query).Query, (a, id) => new ListItemId(a, (int)id)).Select(i => (ulong)i.Id).OrderBy(i => i).ToArray();

            Assert.Equal(new[] { report.Id }, Search("subject:quarterly"));
            Assert.Equal(new[] { lunch.Id }, Search("from:mary hasattachment:true"));
            Assert.Equal(new[] { report.Id, lunch.Id }.OrderBy(i => i), Search("from:john OR subject:lunch"));

            index.DeleteSummaryContent(new[] { report.Id });
            Assert.Empty(Search("subject:quarterly"));
        }

        [Fact]
        public void MessageListRowsCarryTheSortValuesInOrder()
        {
            var mail = OpenAccount().GetService<IMailAccountDbContext>();
            var (_, inbox, _) = CreateFolders(mail);
            var read = NewMessage(inbox.Id, "beta");
            read.OriginalFlags = MailMessageFlags.Seen;
            mail.MailMessageSummaries.Insert(new[] { NewMessage(inbox.Id, "alpha"), read });

            var rows = mail.MailMessageSummaries.GetMailMessageSummaries(
                new[] { new SortProperty(SortPropertyType.UniqueId, SortDirection.Ascending), new SortProperty(SortPropertyType.Subject, SortDirection.Ascending), new SortProperty(SortPropertyType.Unread, SortDirection.Ascending) },
                $"FolderId = {inbox.Id}");

            Assert.Equal(new[] { "alpha", "beta" }, rows.Select(r => (string)r[1]).OrderBy(s => s));
            Assert.Equal(true, rows.Single(r => (string)r[1] == "alpha")[2]);
            Assert.Equal(false, rows.Single(r => (string)r[1] == "beta")[2]);
            Assert.Equal(read.Id, (ulong)((ListItemId)rows.Single(r => (string)r[1] == "beta")[0]).Id);
        }

        [Fact]
        public void FolderTreeKeepsSubfolderCountsAndDetachesChildrenOfDeletedFolders()
        {
            var mail = OpenAccount().GetService<IMailAccountDbContext>();
            var (root, inbox, archive) = CreateFolders(mail);
            var projects = new Folder { Name = "Projects", ParentFolderId = inbox.Id };
            mail.Folders.Insert(projects);
            var child = new Folder { Name = "2024", ParentFolderId = projects.Id };
            mail.Folders.Insert(child);
            Assert.Equal(2ul, mail.Folders.Find(root.Id).SubfoldersCount);
            Assert.Equal(1ul, mail.Folders.Find(inbox.Id).SubfoldersCount);

            projects.ParentFolderId = archive.Id;
            mail.Folders.Update(projects);
            Assert.Equal(0ul, mail.Folders.Find(inbox.Id).SubfoldersCount);
            Assert.Equal(1ul, mail.Folders.Find(archive.Id).SubfoldersCount);
            Assert.Equal(new[] { projects.Id }, mail.Folders.FindSubfolders(archive.Id).Select(f => f.Id));

            mail.Folders.Delete(projects);
            Assert.Equal(0ul, mail.Folders.Find(archive.Id).SubfoldersCount);
            Assert.Null(mail.Folders.Find(child.Id).ParentFolderId);
            Assert.Equal(root.Id, mail.Folders.FindRoot().Id);
        }

        [Fact]
        public void SpecialFoldersAreFoundAndLocalFoldersAreMadeOnce()
        {
            var mail = OpenAccount().GetService<IMailAccountDbContext>();
            var (root, inbox, archive) = CreateFolders(mail);

            mail.Folders.EnsureLocalFolders();
            mail.Folders.EnsureLocalFolders();

            Assert.Equal(root.Id, mail.Folders.RootFolder.Id);
            Assert.Equal(inbox.Id, mail.Folders.InboxFolder.Id);
            Assert.Equal(archive.Id, mail.Folders.ArchiveFolder.Id);
            Assert.Null(mail.Folders.TrashFolder);
            Assert.Equal(3, mail.Folders.FindSubfolders(root.Id).Count(f => f.FolderFlags.HasFlag(FolderFlags.Hidden)));
            Assert.True(mail.Folders.TempFolder.IsTempFolder());
            Assert.True(mail.Folders.CompositionFolder.Local);
            Assert.NotNull(mail.Folders.NewMessagesStagingFolder);
            // The special folders are frozen copies: a change goes through a folder read from the repository.
            Assert.Throws<InvalidOperationException>(() => mail.Folders.InboxFolder.Name = "Renamed");
            Assert.Throws<NotSupportedException>(() => mail.Folders.RemovedItemIds += (sender, e) => { });
        }

        [Fact]
        public void PendingOperationsAreKeptUntilDone()
        {
            var mail = OpenAccount().GetService<IMailAccountDbContext>();
            var operation = new MailOperation { FolderId = 4, OperationType = OfficeSuite.Mail.Storage.Enums.OperationTypes.MessageMove, MessageIds = "7,8", DestinationFolderId = 5 };
            mail.MailOperations.Insert(operation);

            var stored = Assert.Single(mail.MailOperations.AsEnumerable());
            Assert.Equal(("7,8", (ulong?)5, OfficeSuite.Mail.Storage.Enums.OperationTypes.MessageMove), (stored.MessageIds, stored.DestinationFolderId, stored.OperationType));
            mail.MailOperations.Delete(stored);
            Assert.Empty(mail.MailOperations.AsEnumerable());
        }

        [Fact]
        public void APartiallyReadMessageRefusesTheColumnsItLacks()
        {
            var mail = OpenAccount().GetService<IMailAccountDbContext>();
            var (_, inbox, _) = CreateFolders(mail);
            var message = NewMessage(inbox.Id, "partial");
            mail.MailMessageSummaries.Insert(message);

            var partial = Assert.Single(mail.MailMessageSummaries.FindPartial(new[] { message.Id }, new[] { MailMessageSummaryColumn.Subject }));
            Assert.Equal("partial", partial.Subject);
            Assert.Throws<InvalidOperationException>(() => partial.FolderId);
        }
    }
}
