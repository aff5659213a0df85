/*
 * Holds what the mail list views share: the set of mail commands, the names shown through two
 * interfaces, and saving selected messages as .eml files. Derived views call CreateBaseCommands
 * after their items exist, then replace or add commands for their own folder.
 * SaveSelectedMailMessagesAsync groups the selection by account and saves each account's messages
 * on a background task. It waits for all of them, then opens the target folder in Windows Explorer
 * with the saved files selected.
 */
using MiraLor.Localization;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Media;
using OfficeSuite.Mail.Common.Interfaces;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Data;
using OfficeSuite.Mail.QueryLanguage;
using OfficeSuite.Mail.QueryLanguage.Mail;
using OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels.Commands;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Wpf.CollectionView;
using OfficeSuite.Organizer.Wpf.Controls.OrganizerListView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Services;
using OfficeSuite.Organizer.Wpf.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace OfficeSuite.Mail.Wpf.ViewModels.MailListViewModels
{
    public abstract class MailListViewModelBase : ListViewModelBase<MailMessageSummaryViewModel>, IMailListSource, INamedObject
    {
        public MailListViewModelBase(ILogger logger, IApplication application, IObservableAccountItemCollectionFactory<MailMessageSummaryViewModel> collectionFactory, SortDirection sortDirection, SortType sortType) : base(logger, application, collectionFactory, sortDirection, sortType)
        {

        }



        /// <summary>
        /// Call this only after the items and selection exist, since every command receives Items
        /// or SelectionInfo. Derived constructors may then overwrite some of the properties set
        /// here.
        /// </summary>
        protected void CreateBaseCommands()
        {
            DeleteAllMailMessagesCommand = new DeleteAllMailMessagesCommand(Items, SelectionInfo, application, logger);
            DeletePernamentMailMessagesCommand = new DeletePernamentMailMessagesCommand(Items, SelectionInfo, application, logger);
            DeleteMailMessagesCommand = new DeleteMailMessagesCommand(Items, SelectionInfo, application, logger);
            // The read and unread commands differ only in the FlagOperation passed, Set or Unset.
            MarkAsReadCommand = new MarkAsReadUnreadCommand(Items, SelectionInfo, false, FlagOperation.Set, application, logger);
            MarkAsUnreadCommand = new MarkAsReadUnreadCommand(Items, SelectionInfo, false, FlagOperation.Unset, application, logger);
            ToggleReadCommand = new ToggleReadCommand(SelectionInfo, application, logger);
            SetUnsetMailMessageFlagCommand = new SetUnsetMailMessagesFlagCommand(SelectionInfo, application, logger);
            MoveToJunkCommand = new MoveMailMessagesToJunkCommand(Items, SelectionInfo, application, logger);
            MoveToInboxCommand = new MoveMailMessagesToInboxCommand(Items, SelectionInfo, application, logger);
        }

        /// <summary>
        /// The only command property with a protected setter. The folder view replaces it with a
        /// disabled command in junk folders.
        /// </summary>
        public ICommand MoveToJunkCommand { get; protected set; }
        public ICommand MoveToInboxCommand { get; set; }
        public ICommand NotJunkCommand { get; set; }
        public ICommand DeleteAllMailMessagesCommand { get; set; }
        public ICommand DeletePernamentMailMessagesCommand { get; set; }
        public ICommand DeleteMailMessagesCommand { get; set; }
        public ICommand MailMessageSendCommand { get; set; }
        public ICommand ArchiveAllMailMessagesCommand { get; set; }
        public ICommand ArchiveSelectedMailMessagesCommand { get; set; }
        public ICommand MarkAsReadCommand { get; set; }
        public ICommand MarkAsUnreadCommand { get; set; }
        public ICommand MarkAllAsReadCommand { get; set; }
        public ICommand ToggleReadCommand { get; set; }
        public ICommand SetUnsetMailMessageFlagCommand { get; set; }
        /// <summary>
        /// Exposed as IMailListSource.Name through the explicit implementation below; derived views
        /// set it in their constructors.
        /// </summary>
        protected string MailListSourceName { get; set; }

        string IMailListSource.Name => MailListSourceName;

        /// <summary>
        /// Exposed as INamedObject.Name. The folder view sets the account's mail address, the
        /// search view the quoted search text.
        /// </summary>
        protected string NamedObjectName { get; set; }

        string INamedObject.Name => NamedObjectName;

        /// <summary>
        /// Throws IOException if the folder does not exist. One task per account runs at the same
        /// time; if any fails, Task.WhenAll rethrows and Explorer is not opened.
        /// </summary>
        public async Task SaveSelectedMailMessagesAsync(string folderPath, bool userLocalCache, CancellationToken cancellationToken)
        {
            if (Directory.Exists(folderPath))
            {
                var tasks = new List<Task<List<string>>>();
                // Selected groups are expanded before MailMessageGroups is read. Unlike the delete
                // and archive commands, this does not also call SelectGroupItems.
                SelectionInfo.ExpandSelectedGroups();
                foreach (IGrouping<Account, MailMessageSummaryViewModel> group in SelectionInfo.MailMessageGroups)
                {
                    Account account = group.Key;
                    tasks.Add(SaveAccountMessageAsync(account, group, folderPath, userLocalCache, cancellationToken));
                }

                await Task.WhenAll(tasks);
                // Reading Result cannot block here because WhenAll has completed. Paths are joined
                // in the order the account tasks were added.
                string[] files = tasks.SelectMany(t => t.Result).ToArray();
                Interop.WindowsExplorer.OpenFolderAndSelectFiles(folderPath, files);
            }
            else
            {
                throw new IOException("Selected folder doesn't exists");
            }
        }

        /// <summary>
        /// Returns an empty list when the account is not a mail account. Messages are saved one
        /// after another on a thread-pool task, each under a name derived from its subject with an
        /// .eml extension.
        /// </summary>
        private async Task<List<string>> SaveAccountMessageAsync(Account account, IEnumerable<MailMessageSummaryViewModel> mailMessages, string destinationDirectory, bool useLocalCache, CancellationToken cancellationToken)
        {
            var savedFiles = new List<string>();
            if (application.GetAccount<IMailAccount>(account) is IMailAccount mailAccount)
            {
                await Task.Run(async () =>
                {
                    foreach (MailMessageSummaryViewModel message in mailMessages)
                    {
                        var originalName = new FileName(message.Subject, ".eml");
                        // The name is free when chosen, but another account's task may take it
                        // before the file is opened; the retry loop below handles that case.
                        FileName newFileName = originalName.GenerateNonExistingFileName(destinationDirectory);
                        string fullPath = Path.Combine(destinationDirectory, newFileName.Name);
                        bool success;
                        do
                        {
                            success = false;
                            // Marks that this attempt opened the file itself, so a later
                            // IOException counts as a write failure, not a name clash.
                            var created = false;
                            try
                            {
                                string fullpath = Path.Combine(destinationDirectory, newFileName.Name);
                                if (useLocalCache)
                                {
                                    // FileMode.CreateNew throws IOException if the file already
                                    // exists, which is how a clash with a concurrent save shows
                                    // up.
                                    using (Stream source = mailAccount.MailMessages.GetMimeMessageStream(message.Id))
                                    using (var destination = new FileStream(fullpath, FileMode.CreateNew))
                                    {
                                        created = true;
                                        source.CopyTo(destination);
                                    }
                                }
                                else
                                {
                                    // Without the local cache, the message is downloaded straight
                                    // into the file; created stays false on this path.
                                    await mailAccount.DownloadMessageAsync(message.FolderId, message.Id, fullpath, cancellationToken);
                                }

                                // Added only after the write finishes, so a failed message never
                                // appears in the list handed to Explorer.
                                savedFiles.Add(fullpath);
                                success = true;
                            }
                            catch (IOException)
                            {
                                // An IOException when the file is absent, or after this write
                                // created it, is a real write failure, so it is rethrown instead
                                // of retried.
                                if(created || !File.Exists(fullPath))
                                {
                                    throw;
                                }

                                // Example: two accounts each save a message with the subject
                                // Report, and both may pick the same free name. One CreateNew then
                                // fails because the other file exists, so this message picks a new
                                // free name and the loop tries again.
                                newFileName = originalName.GenerateNonExistingFileName(destinationDirectory);
                                fullPath = Path.Combine(destinationDirectory, newFileName.Name);
                            }
                        }
                        while (!success);
                    }
                });
            }

            return savedFiles;
        }
    }
}
