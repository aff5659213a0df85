/*
 * Declares the internal contract for updating message threads when messages are created, deleted
 * or rebuilt. Only ProcessRebuiltMessages returns a result; the other two return void, and the
 * interface exposes ThreadsMerged and MailThreadMessageDeleted events for subscribers.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Core.Services;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Storage.Events;

namespace OfficeSuite.Mail.Core.ServiceInterfaces;

internal interface IMailMessageThreadProcessor
{
    event EventHandler<ThreadsMergedEventArgs> ThreadsMerged;

    event EventHandler<ThreadMessagesDeletedEventArgs> MailThreadMessageDeleted;

    void ProcessCreatedMessages(IEnumerable<IThreadable> messages);

    void ProcessDeletedMessages(IEnumerable<IMailMessageSummaryLight> messages);

    IReadOnlyList<ThreadMessage> ProcessRebuiltMessages(IEnumerable<IMailMessageSummaryLight> messages);

}
