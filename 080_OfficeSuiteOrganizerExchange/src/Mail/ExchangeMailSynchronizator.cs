/*
 * Full mail synchronisation for an Exchange account: it first syncs the folder tree from the
 * server, then starts a foreground server-to-client sync for each locally stored folder that has a
 * RemoteName and awaits them all together. Cancellation ends the run silently, and other failures
 * inside the try block are logged, not rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics.Contracts;
using System.Collections.Generic;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Organizer.Exchange.Mail
{
    internal class ExchangeMailSynchronizator : IMailSynchronizator
    {
        private readonly ILogger logger;
        private readonly IRemoteService remoteService;
        private readonly IMailAccountDbContext mailAccountDbContext;

        public ExchangeMailSynchronizator(
            ILogger logger,
            IRemoteService remoteService,
            IMailAccountDbContext mailAccountDbContext)
        {
            this.logger = logger;
            this.remoteService = remoteService;
            this.mailAccountDbContext = mailAccountDbContext;
        }

        public async Task SynchronizeAsync(CancellationToken cancellationToken)
        {
            try
            {
                logger.LogDebug("ExchangeMailSynchronizator: SynchronizeAsync started.");

                await remoteService.SyncFolderTreeAsync(ExecutionPriority.Foreground, true, cancellationToken);

                List<Task> tasks = new();
                // Folders are read only after the tree sync has completed, and the per-folder
                // syncs run concurrently rather than one after another.
                foreach (var folder in mailAccountDbContext.Folders.AsEnumerable())
                {
                    if (!string.IsNullOrEmpty(folder.RemoteName))
                        tasks.Add(
                            remoteService.SyncFolderServerToClientAsync(folder.Id, ExecutionPriority.Foreground, cancellationToken));
                }

                await Task.WhenAll(tasks);

                // Checked again after WhenAll so a cancelled run skips the completion log even if
                // every folder sync returned normally.
                cancellationToken.ThrowIfCancellationRequested();

                logger.LogDebug("ExchangeMailSynchronizator: SynchronizeAsync completed.");
            }
            catch (OperationCanceledException) { /* ignore */ }
            catch (Exception e) { logger.LogError(e); }
        }
    }
}
