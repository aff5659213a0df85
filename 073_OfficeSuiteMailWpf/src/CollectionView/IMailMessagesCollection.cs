/*
 * Enumerable message summary view models with a count and removal of a single message identified
 * by its account and message id.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Core.Enums;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Storage.Enums;
using Telerik.Windows.Data;

namespace OfficeSuite.Mail.Wpf.CollectionView
{
    public interface IMailMessagesCollection : IEnumerable<MailMessageSummaryViewModel>
    {
        void Remove(Account account, int messageId);
        int Count { get; }
    }
}
