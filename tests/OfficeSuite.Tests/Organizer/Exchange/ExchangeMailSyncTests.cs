using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Exchange.WebServices.Data;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Exchange;
using OfficeSuite.Organizer.Exchange.Dispatching;
using OfficeSuite.Organizer.Exchange.Mail.Commands;
using OfficeSuite.Organizer.Exchange.Mail.Handlers;
using OfficeSuite.Organizer.Storage.Migrations;
using OfficeSuite.Tests.Mail;
using OfficeSuite.Tests.Organizer.Storage;
using Xunit;
using Account = OfficeSuite.Organizer.Common.Data.Account;
using Folder = OfficeSuite.Mail.Storage.Entities.Folder;
using IServiceProvider = OfficeSuite.DependencyInjection.IServiceProvider;

namespace OfficeSuite.Tests.Organizer.Exchange
{
    /// <summary>
    /// The server-to-client sync of notified items of an Exchange mail folder, through the handler and synchronizer that an
    /// Exchange account's mail scope makes (as the shell registers an account whose mail kind is Exchange), on the account's
    /// store; the EWS stand-in refuses every request as an unreachable server does.
    /// </summary>
    [Collection("ServiceLocator")]
    public class ExchangeMailSyncTests : IDisposable
    {
        private readonly StorageFixture fixture = new StorageFixture();
        private readonly Nito.AsyncEx.AsyncContextThread mainThread = new Nito.AsyncEx.AsyncContextThread();
        private readonly Account account = new Account(4, "5f0c2d1e-0000-4000-8000-000000000004");
        private readonly IServiceProvider mailScope;
        private readonly IMailAccountDbContext mail;
        private readonly Folder inbox;

        public ExchangeMailSyncTests()
        {
            Directory.CreateDirectory(fixture.FileProvider.GetFolderFullPath(account));
            Assert.All(new MailAccountStoreMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest(), r => Assert.True(r.IsSuccessful));
            Assert.All(new MailAccountIndexMigrationService(account, fixture.ConnectionProvider, fixture.Logger, fixture.FileProvider).MigrateToLatest(), r => Assert.True(r.IsSuccessful));

            IServiceProvider accountMailScope = null;
            MailAccountRegistrationTests.ApplicationServices(fixture, mainThread).CreateChildScope<IOrganizerAccount>(organizerScope =>
            {
                organizerScope.AddOrganizerCoreOrganizerAccountServices(isExchange: true);
                organizerScope.AddMailStorageOrganizerAccountServices();
                organizerScope.Services.AddSingleton<Account>(account);
                organizerScope.RegisterOrganizerExchangeAccountServices();
                accountMailScope = organizerScope.CreateChildScope<IMailAccount>(scope => scope.RegisterExchangeAccountServices());
            });
            mailScope = accountMailScope;

            mail = mailScope.GetService<IMailAccountDbContext>();
            var root = new Folder { Name = "me@example.org", Local = true };
            mail.Folders.Insert(root);
            inbox = new Folder { Name = "Inbox", RemoteId = "inbox-id", ParentFolderId = root.Id };
            var archive = new Folder { Name = "Archive", RemoteId = "archive-id", ParentFolderId = root.Id };
            mail.Folders.Insert(new[] { inbox, archive });
            mail.MailMessageSummaries.Insert(new[] { Message(inbox, "AAA1"), Message(inbox, "AAA2"), Message(archive, "AAA1") });
        }

        public void Dispose()
        {
            mainThread.Dispose();
            fixture.Dispose();
        }

        private static MailMessageSummary Message(Folder folder, string remoteId) => new MailMessageSummary
        {
            FolderId = folder.Id,
            RemoteFolderId = folder.Id,
            RemoteId = remoteId,
            Subject = "message " + remoteId,
            UtcDeliveryDate = new DateTime(2024, 5, 1, 8, 0, 0, DateTimeKind.Utc),
        };

        private string[] RemoteIdsIn(Folder folder)
            => mail.MailMessageSummaries.Find(MailMessageSummaryColumn.FolderId, folder.Id).Select(m => m.RemoteId).OrderBy(id => id).ToArray();

        private System.Threading.Tasks.Task Sync(SyncItemsServerToClientCommand command)
            => mailScope.GetService<SyncItemsServerToClientCommandHandler>()
                .Execute(command, new ExchangeCommandExecutionContext(new ExchangeService(), 2), CancellationToken.None, CancellationToken.None);

        [Fact]
        public async System.Threading.Tasks.Task Items_deleted_on_the_server_leave_the_folder_they_were_synced_into()
        {
            await Sync(new SyncItemsServerToClientCommand(inbox, null, null, new[] { "AAA1", "unknown" }));

            Assert.Equal(new[] { "AAA2" }, RemoteIdsIn(inbox));
            // The same remote id synced into another folder stays.
            Assert.Single(mail.MailMessageSummaries.Find(MailMessageSummaryColumn.RemoteId, "AAA1"));
        }

        [Fact]
        public async System.Threading.Tasks.Task New_items_that_the_server_does_not_give_fail_the_request_and_leave_the_store()
        {
            await Assert.ThrowsAsync<ServiceRequestException>(() => Sync(new SyncItemsServerToClientCommand(inbox, new[] { "BBB1" }, null, null)));

            Assert.Equal(new[] { "AAA1", "AAA2" }, RemoteIdsIn(inbox));
        }
    }
}
