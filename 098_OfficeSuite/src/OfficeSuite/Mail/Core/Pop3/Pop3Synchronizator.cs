/*
 * Runs one POP3 account synchronization pass. It sends queued outbox messages, makes sure the
 * local folders exist, and finds the inbox. It then asks the remote service to pull the inbox from
 * the server at HighUI priority and records the UTC time of the pass in the account settings. A
 * failure at any step is logged and ends the pass without rethrowing.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;

namespace OfficeSuite.Mail.Core.Pop3;

internal class Pop3Synchronizator : IMailSynchronizator
{
    private readonly ILogger logger;
    private readonly IFolderStructure folderStructure;
    private readonly IRemoteService remoteService;
    private readonly IAccountSettingsService accountSettingsService;
    private readonly IMailAccountDbContext mailAccountDbContext;

    private bool isSynchronizing;

    public Pop3Synchronizator(ILogger logger, IInboundSpooler taskDispatcher, IMailFolderStructure folderStructure, IRemoteService remoteService, IAccountSettingsService accountSettingsService, IMailAccountDbContext mailAccountDbContext)
    {
        this.logger = logger;
        this.folderStructure = folderStructure;
        this.remoteService = remoteService;
        this.accountSettingsService = accountSettingsService;
        this.mailAccountDbContext = mailAccountDbContext;
    }

    public async Task SynchronizeAsync(CancellationToken cancellationToken = default)
    {
        // A call made while a pass is still running returns at once. The finally block clears the
        // flag even after an error, so later calls can run.
        if (!isSynchronizing)
        {
            try
            {
                isSynchronizing = true;
                await remoteService.SendOutboxMessagesAsync(cancellationToken);

                folderStructure.EnsureLocalFolders();

                // AsEnumerable makes IsInbox run in memory over the loaded folders. If no folder
                // is an inbox, inboxFolder is null and the next line's dereference throws, which
                // the catch logs.
                var inboxFolder = mailAccountDbContext.Folders.AsEnumerable().Where(f => f.IsInbox()).FirstOrDefault();

                await remoteService.SyncFolderServerToClientAsync(inboxFolder.Id, ExecutionPriority.HighUI, cancellationToken);

                // Reached only when sending and the inbox sync both succeed, so the stored time
                // marks the last complete pass.
                accountSettingsService.SetValue(MailAccountSettingsDefinitions.LastSyncDateTimeUTC, DateTime.UtcNow);
            }
            catch (Exception ex)
            {
                logger.LogError(ex);
            }
            finally
            {
                isSynchronizing = false;
            }
        }
    }
}
