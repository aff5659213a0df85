/*
 * Builds the drag-and-drop data objects for dragged mail messages and dragged attachments. For
 * messages, summaries are loaded per account on thread-pool tasks, duplicates are removed through
 * a set shared under a lock, and the results become .eml file descriptors plus rows for an HTML
 * list. For attachments, a descriptor, a part id and a part info are built per item. In both cases
 * file contents are opened only when a drop target asks for them. Each opened stream goes into a
 * bag that the data object's release callback drains and disposes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using OfficeSuite.DragAndDrop.Wpf;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Templates;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Wpf;
using IHasUid = OfficeSuite.Organizer.Common.Interfaces.IHasUid;

namespace OfficeSuite.Mail.Wpf.Core.DragAndDrop
{
  public class AsyncDataObjectFactory : IAsyncDataObjectFactory
  {
    private readonly IApplication application;
    private readonly IGlobalSettings settings;
    private readonly ILogger logger;

    public AsyncDataObjectFactory(IApplication application, IGlobalSettings settings, ILogger logger)
    {
      this.application = application;
      this.settings = settings;
      this.logger = logger;
    }

    public AsyncDataObject Create(MailItemsInfo mailItemsInfo)
    {
      var disposableResources = new ConcurrentBag<IDisposable>();
      // The callback drains the bag, disposing each stream that StreamContents handed out; TryTake
      // may fail when another thread has just emptied the bag, and the loop then rechecks IsEmpty.
      var result = new AsyncDataObject(null, _ =>
      {
        while (!disposableResources.IsEmpty)
        {
          if (disposableResources.TryTake(out var disposable))
          {
            disposable.Dispose();
          }
        }
      });

      // GroupBy splits the dragged items by account so that each account's summaries can be
      // fetched with one storage call on its own task.
      var orderedByAccountId = mailItemsInfo.MessagesInfo.GroupBy(m => m.AccountId);
      var accountIds = orderedByAccountId.Select(g => g.Key).ToHashSet();

      var dataObjectMessageIds = new HashSet<ulong>();

      var assembleTasks = new List<Task<List<DataObjectData>>>();
      foreach (var accountId in accountIds)
      {
        var messages = orderedByAccountId.FirstOrDefault(grp => grp.Key == accountId);
        var mailAccount = application.GetAccount<IMailAccount>(accountId);
        // Accounts that cannot be resolved are skipped, so their messages add no file or HTML row.
        if (mailAccount != null)
        {
          var task = Task.Run(() =>
          {
            var result = new List<DataObjectData>();

            IReadOnlyList<Mail.Storage.Entities.IMailMessageSummaryLight> accountMessages = null;

            if (messages?.Any() == true)
            {
              accountMessages = mailAccount.MailMessages.GetMailMessageSummariesLight(messages.Select(item => item.MessageId));
            }

            if (accountMessages != null && accountMessages.Any())
            {
              foreach (var message in accountMessages)
              {
                // The set is shared by every account task, so access is locked; because it keys
                // only on message Id, a message whose Id was already taken by any task is skipped,
                // even when it belongs to a different account.
                lock (dataObjectMessageIds)
                {
                  if (dataObjectMessageIds.Contains(message.Id))
                  {
                    continue;
                  }

                  dataObjectMessageIds.Add(message.Id);
                }

                result.Add(new DataObjectData
                {
                  FileDescriptor = CreateFileDescriptor(accountId, message, message.Subject, disposableResources),
                  TemplateDataItem = new MailMessagesListHtmlTemplateDataItem
                  {
                    AccountId = accountId,
                    MessageId = message.Id,
                    From = message.SenderCache ?? string.Empty,
                    Subject = message.Subject ?? string.Empty,
                    Received = message.LocalDeliveryDate
                  }
                });
              }
            }

            return result;
          });
          assembleTasks.Add(task);
        }
      }

      var tasks = assembleTasks.ToArray();
      try
      {
        // WaitAll throws AggregateException if any task faults; the exception is logged and
        // assembly continues with the tasks that did succeed.
        Task.WaitAll(tasks);
      }
      catch (AggregateException ex)
      {
        logger.LogError(ex);
      }

      var fileDescriptors = new List<AsyncDataObject.FileDescriptor>();
      var templateItems = new List<MailMessagesListHtmlTemplateDataItem>();
      foreach (var task in assembleTasks)
      {
        // Only successful tasks contribute, so one failing account drops just its own messages.
        // Results are appended in task order, which follows the account set rather than completion
        // order.
        if (task.IsCompleted && !task.IsCanceled && !task.IsFaulted)
        {
          fileDescriptors.AddRange(task.Result.Select(item => item.FileDescriptor));
          templateItems.AddRange(task.Result.Select(item => item.TemplateDataItem));
        }
      }

      result.PreferredDropEffect = DragDropEffects.Copy | DragDropEffects.Move;
      // The file descriptors carry no content yet; each stream is produced later by its
      // StreamContents delegate.
      result.SetData(fileDescriptors);

      var dataObject = new DataObject();
      // The original MailItemsInfo is stored under the mail message list format, so drop targets
      // inside the application can read the selection directly rather than the files.
      dataObject.SetData(OrganizerDataFormats.MailMessageListData.Name, mailItemsInfo);
      result.ImportDataObject(dataObject);

      // HTML building is guarded separately: if the template fails, the error is logged and the
      // data object is still returned with the file and list formats.
      try
      {
        var htmlTemplate = new MailMessagesListHtmlTemplate(templateItems);
        var htmlDataObject = ClipboardHelper.CreateTextDataObject(htmlTemplate.TransformText());
        result.ImportDataObject(htmlDataObject);
      }
      catch (Exception ex)
      {
        logger.LogError("AsyncDataObjectFactory failed to create Html format:", ex);
      }

      return result;
    }

    private class DataObjectData
    {
      public AsyncDataObject.FileDescriptor FileDescriptor { get; set; }

      public MailMessagesListHtmlTemplateDataItem TemplateDataItem { get; set; }
    }

    private class DeleteAfterReadingStream : FileStream
    {
      public DeleteAfterReadingStream(string path, FileMode mode) : base(path, mode)
      {
      }

      protected override void Dispose(bool disposing)
      {
        base.Dispose(disposing);

        Task.Run(() =>
        {
          try
          {
            if (File.Exists(Name))
            {
              File.Delete(Name);
            }
          }
          catch (Exception)
          {
          }
        });
      }
    }

    private AsyncDataObject.FileDescriptor CreateFileDescriptor(int accountId, IMailMessageSummaryLight mailMessageSummary, string fileName, ConcurrentBag<IDisposable> disposableResources)
    {
      // The subject becomes the file name with an .eml extension through FileName.
      var name = new FileName(fileName, ".eml").Name;

      var messageId = mailMessageSummary.Id;
      // The account is looked up once here, and the delegate uses that captured reference when the
      // drop target later reads the contents.
      var mailAccount = application.GetAccount<IMailAccount>(accountId);

      return new AsyncDataObject.FileDescriptor
      {
        Name = name,
        ChangeTimeUtc = DateTime.Now,
        StreamContents = () =>
        {
          try
          {
            // The existence check runs at read time, so a message deleted after the drag started
            // raises InvalidOperationException, which is logged and rethrown to the caller of
            // StreamContents.
            if (mailAccount.MailMessages.MessageExists(messageId))
            {
              var stream = mailAccount.MailMessages.GetMimeMessageStream(messageId);

              // Registering the stream lets the data object's release callback dispose it once the
              // transfer ends.
              disposableResources.Add(stream);

              return stream;
            }

            throw new InvalidOperationException("Message doesn't exists");
          }
          catch (Exception e)
          {
            logger.LogError(e);
            throw;
          }
        }
      };
    }

    public AsyncDataObject Create(IList<MailAttachmentViewModel> attachments)
    {
      var disposableResources = new ConcurrentBag<IDisposable>();
      var result = new AsyncDataObject(null, _ =>
      {
        while (!disposableResources.IsEmpty)
        {
          if (disposableResources.TryTake(out var disposable))
          {
            disposable.Dispose();
          }
        }
      });

      var fileDescriptors = new List<AsyncDataObject.FileDescriptor>();
      // All three lists are filled in the same loop, so their entries line up one-to-one with the
      // attachments.
      var messagePartIds = new List<AccountMessagePartId>();
      var messagePartInfos = new List<MailMessagePartInfo>();
      foreach (var mailAttachment in attachments)
      {
        fileDescriptors.Add(CreateAttachmentFileDescriptor(mailAttachment, disposableResources));
        // The int attachment Id is cast to ulong for the message part id; the same cast is used
        // when downloading.
        messagePartIds.Add(new AccountMessagePartId(mailAttachment.Account, (ulong)mailAttachment.Id));
        messagePartInfos.Add(new MailMessagePartInfo
        {
          AccountId = mailAttachment.Account.Id,
          MessagePartId = (ulong)mailAttachment.Id
        });
      }

      result.PreferredDropEffect = DragDropEffects.Copy | DragDropEffects.Move;
      result.SetData(fileDescriptors);

      var dataObject = new DataObject();
      dataObject.SetData(OrganizerDataFormats.MailMessagePartListData.Name, messagePartInfos);
      result.ImportDataObject(dataObject);

      try
      {
        var template = new MailMessagePartListHtmlTemplate(messagePartIds);
        var htmlDataObject = ClipboardHelper.CreateTextDataObject(template.TransformText());
        result.ImportDataObject(htmlDataObject);
      }
      catch (Exception ex)
      {
        logger.LogError("AsyncDataObjectFactory failed to create Html format:", ex);
      }

      return result;
    }

    private AsyncDataObject.FileDescriptor CreateAttachmentFileDescriptor(MailAttachmentViewModel mailAttachment, ConcurrentBag<IDisposable> disposableResources)
    {
      // The descriptor name is the user temp directory joined with the attachment's file name.
      var name = settings.UserTempDir + @"\" + mailAttachment.FileName.Name;
      var mailAccount = application.GetAccount<IMailAccount>(mailAttachment.Account);
      return new AsyncDataObject.FileDescriptor
      {
        Name = name,
        ChangeTimeUtc = DateTime.Now,
        StreamContents = () =>
        {
          // Reading blocks the calling thread until the part is downloaded and its content stream
          // is opened.
          var stream = GetContentStreamAsync(mailAccount, mailAttachment.Id).GetAwaiter().GetResult();
          disposableResources.Add(stream);
          return stream;
        }
      };
    }

    private async Task<Stream> GetContentStreamAsync(IMailAccount mailAccount, int messagePartId)
    {
      // The part content is downloaded first at Immediate priority, so the stream below is read
      // from local storage.
      await mailAccount.DownloadMessagePartContentAsync((ulong)messagePartId, ExecutionPriority.Immediate);
      return await mailAccount.MessageParts.GetContentStream((ulong)messagePartId);
    }
  }
}
