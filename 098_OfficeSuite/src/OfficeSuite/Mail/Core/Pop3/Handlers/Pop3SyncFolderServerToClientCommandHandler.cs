/*
 * Holds the dependencies of a command handler for SyncFolderServerToClientCommand in a POP3
 * execution context. The constructor only stores the injected services in read-only fields: the
 * logger, folder structure, message utilities, database context, completion observer, global
 * settings, account, entity factory and indexer. Two static read-only values fix a delete strategy
 * and a day count shared by every instance.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Mail.Core.Commands;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Framework;
using MailKit;
using MimeKit;
using OfficeSuite.Mail.Core.Mime;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Sync.CommandHandlers;

namespace OfficeSuite.Mail.Core.Pop3.Handlers;

internal partial class Pop3SyncFolderServerToClientCommandHandler : ICommandHandler<SyncFolderServerToClientCommand, Pop3CommandExecutionContext>
{
    /// <summary>
    /// Static readonly, so the strategy is fixed at Never for all instances and cannot be set per
    /// account or changed at runtime.
    /// </summary>
    private static readonly Pop3DeleteStrategyType DeleteStrategyType = Pop3DeleteStrategyType.Never;
    /// <summary>
    /// A day count shared by all instances alongside the delete strategy; changing it needs a code
    /// change.
    /// </summary>
    private static readonly int DeleteMessagesOlderThanDays = 15;

    private readonly ILogger logger;
    private readonly IMailFolderStructure folderStructure;
    private readonly MailMessageUtils mailMessageUtils;
    private readonly MimeMessageUtils mimeMessageUtils;
    private readonly IMailAccountDbContext mailAccountDbContext;
    private readonly IObserver<SpoolerFolderSynchronizationCompleted> folderSynchronizationCompletedObserver;
    private readonly IGlobalSettings globalSettings;
    private readonly Account account;
    private readonly Pop3EntityFactory pop3EntityFactory;
    private readonly IMailAccountIndexer indexer;

    /// <summary>
    /// indexer comes before pop3EntityFactory in the parameter list, though the fields are assigned
    /// in the other order. Callers passing arguments by position must follow the parameter order.
    /// </summary>
    public Pop3SyncFolderServerToClientCommandHandler(
        ILogger logger,
        IMailFolderStructure folderStructure,
        MailMessageUtils mailMessageUtils,
        MimeMessageUtils mimeMessageUtils,
        IMailAccountDbContext mailAccountDbContext,
        IObserver<SpoolerFolderSynchronizationCompleted> folderSynchronizationCompletedObserver,
        IGlobalSettings globalSettings,
        Account account,
        IMailAccountIndexer indexer,
        Pop3EntityFactory pop3EntityFactory
        )
    {
        this.logger = logger;
        this.folderStructure = folderStructure;
        this.mailMessageUtils = mailMessageUtils;
        this.mimeMessageUtils = mimeMessageUtils;
        this.mailAccountDbContext = mailAccountDbContext;
        this.folderSynchronizationCompletedObserver = folderSynchronizationCompletedObserver;
        this.globalSettings = globalSettings;
        this.account = account;
        this.pop3EntityFactory = pop3EntityFactory;
        this.indexer = indexer;
    }

}
