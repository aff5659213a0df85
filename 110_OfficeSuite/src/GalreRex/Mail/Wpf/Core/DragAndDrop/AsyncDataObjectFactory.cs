/*
 * Builds a drag-and-drop data object that presents mail messages as .eml file entries. Create
 * groups the messages by account, loads their summaries in parallel tasks, blocks until all of
 * them finish, and keeps descriptors only from tasks that succeeded. Each descriptor waits to
 * download until its stream is requested. The message is then written to a temp file and handed
 * over as a stream that deletes the file after it is disposed. Every stream handed out goes into
 * one shared collection so the data object's cleanup callback can dispose it.
 */
using GalreRex.DragAndDrop.Wpf;
using GalreRex.Mail.Common.DataTransfer;
using GalreRex.Mail.Core;
using GalreRex.Organizer.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace GalreRex.Mail.Wpf.Core.DragAndDrop
{
    public class AsyncDataObjectFactory : IAsyncDataObjectFactory
    {
        private readonly IApplication application;
        private readonly IGlobalSettings settings;
        private readonly FileUtils fileUtils;

        public AsyncDataObjectFactory(IApplication application, IGlobalSettings settings, FileUtils fileUtils)
        {
            this.application = application;
            this.settings = settings;
            this.fileUtils = fileUtils;
        }

        public AsyncDataObject Create(IEnumerable<MailMessagesInfo> messages)
        {
            // Shared by every descriptor's stream callback, which adds to it, and by the cleanup
            // callback below, which disposes its contents.
            var disposableResources = new SynchronizedCollection<IDisposable>();
            // The first callback is null; the second runs at cleanup and disposes every stream
            // handed out, holding SyncRoot so the collection can't change while it is iterated.
            var result = new AsyncDataObject((Action<AsyncDataObject>)null, (s) =>
            {
                lock (disposableResources.SyncRoot)
                {
                    foreach (var item in disposableResources)
                    {
                        item.Dispose();
                    }
                }
            });
            var accountGroups = messages.GroupBy(m => m.AccountId);
            var tasks = new List<Task<List<AsyncDataObject.FileDescriptor>>>();
            List<AsyncDataObject.FileDescriptor> fileDescriptors = null;
            foreach (var accountGroup in accountGroups)
            {
                var accountId = accountGroup.Key;
                // Accounts that can't be found are skipped, so their messages are left out of the
                // drop.
                var account = application.GetMailAccount(accountGroup.Key);
                if (account != null)
                {
                    // One task per account loads its summaries off the calling thread; the calling
                    // thread then blocks until all tasks end.
                    var task = Task.Run(() =>
                    {
                        var accFileDescriptors = new List<AsyncDataObject.FileDescriptor>();
                        var messageSummaries = account.MailMessages.GetMailMessageSummariesLight(accountGroup.Select(item => item.MessageId));
                        foreach(var messageSummary in messageSummaries)
                        {
                            accFileDescriptors.Add(CreateFileDescriptor(accountId, messageSummary, disposableResources));
                        }                        

                        return accFileDescriptors;
                    });
                    tasks.Add(task);
                }
            }
            var taskArray = tasks.ToArray();
            // WaitAll rethrows an AggregateException if any task faults; it is caught so the filter
            // below leaves out only the faulted accounts.
            try
            {
                Task.WaitAll(taskArray);
            }
            catch (AggregateException)
            {
            }
            fileDescriptors = new List<AsyncDataObject.FileDescriptor>();
            foreach (var task in tasks)
            {
                // Canceled tasks are skipped too, and Result is read only on success, so a fault
                // isn't rethrown here.
                if (task.IsCompleted && !task.IsCanceled && !task.IsFaulted)
                {
                    fileDescriptors.AddRange(task.Result);
                }
            }
            // Both Copy and Move are offered to the drop target.
            result.PreferredDropEffect = DragDropEffects.Copy | DragDropEffects.Move;
            result.SetData(fileDescriptors);
            return result;
        }

        private AsyncDataObject.FileDescriptor CreateFileDescriptor(int accountId, Storage.Entities.IMailMessageSummaryLight mailMessageSummary, SynchronizedCollection<IDisposable> disposableResources)
        {
            // The name is the subject plus ".eml", with characters FileUtils treats as illegal
            // replaced by '_'; a null subject gives ".eml".
            var fileName = fileUtils.ReplaceIllegalCharsInFileName(mailMessageSummary.Subject + ".eml", '_');
            var messageId = mailMessageSummary.Id;
            return new AsyncDataObject.FileDescriptor()
            {
                Name = fileName,
                ChangeTimeUtc = DateTime.Now,
                StreamContents = () =>
                {
                    // The account is looked up on the UI dispatcher at the moment the stream is
                    // requested, not captured when the descriptor is built.
                    var account = Application.Current.Dispatcher.Invoke(() => application.GetMailAccount(accountId));                    
                    if (account.MailMessages.MessageExists(messageId))
                    {
                        // Each request gets its own temp file, named by a new GUID under the user
                        // temp directory.
                        var tmpFileName = $"{settings.UserTempDir}\\{Guid.NewGuid()}.eml";
                        // Part ids are read before the download so their content can be checked
                        // afterwards.
                        var partIds = account.MailMessages.GetWithAddressesAndParts(messageId).MessageParts.Select(p => p.Id).ToList();
                        // The download gets a token that cancels after 5000 milliseconds.
                        using (var cts = new CancellationTokenSource(5000))
                        {
                            account.DownloadMessage(messageId, tmpFileName, cts.Token);
                        }
                        // If any part is still without content after the download, this throws
                        // instead of returning an incomplete file.
                        if (!account.MessageParts.AllPartsHaveContent(partIds))
                        {
                            throw new InvalidOperationException("Failed to download message parts");
                        }
                        // Registered so the data object's cleanup disposes the stream, which
                        // deletes the temp file, if it is still open.
                        var fileStream = new DeleteAfterReadingStream(tmpFileName);
                        disposableResources.Add(fileStream);
                        return fileStream;
                    }
                    // A message no longer in the account's store throws instead of returning a
                    // stream.
                    throw new InvalidOperationException("Message doesn't exists");
                }
            };
        }        

        /// <summary>
        /// A file stream that deletes its file once closed, so each temp .eml lasts only until its
        /// stream is disposed.
        /// </summary>
        private class DeleteAfterReadingStream : System.IO.FileStream
        {
            public DeleteAfterReadingStream(string path) : base(path, System.IO.FileMode.Open)
            {
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                // Deletion runs in the background after base.Dispose has closed the handle; errors
                // are ignored, so the file can remain on disk.
                Task.Run(() =>
                {
                    try
                    {
                        if (System.IO.File.Exists(Name))
                        {
                            System.IO.File.Delete(Name);
                        }
                    }
                    catch (Exception)
                    {
                    }
                });
            }
        }
    }
}
