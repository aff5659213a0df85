/*
 * A sequence of VirtualItem entries that backs the mail list. It resolves items to message
 * summaries or to list-item view models, finds an item's parent, reports its count and removes
 * items.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Organizer.Wpf.DataVirtualization;
using System.Collections;
using System.Collections.Generic;

namespace OfficeSuite.Mail.Wpf.DataVirtualization;

public interface IMailMessageSource : IEnumerable<VirtualItem>
{
    IEnumerable<IMailMessageSummaryLight> GetMailMessageSummaries(IEnumerable<VirtualItem> virtualItems);

    IEnumerable<MailListItemViewModel> GetMailMessageListItemViewModels(IEnumerable<VirtualItem> virtualItems);

    VirtualItem FindParent(VirtualItem virtualItem);

    int Count { get; }

    bool Remove(VirtualItem virtualItem);
}
