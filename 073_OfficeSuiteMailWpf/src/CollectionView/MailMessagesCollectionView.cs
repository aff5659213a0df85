/*
 * Mail-specific form of the generic grouped collection view. The constructor passes the list,
 * comparer and grouping straight to GroupCollectionView.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Mail.Common;
using OfficeSuite.Organizer.Wpf.CollectionViews;
using OfficeSuite.Storage.Enums;
using OfficeSuite.Storage.Query;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Wpf.CollectionView
{
    public sealed class MailMessagesCollectionView<TGroup> : OfficeSuite.Organizer.Wpf.CollectionViews.GroupCollectionView<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryLight, TGroup>
      where TGroup : OfficeSuite.Mail.Storage.Entities.MailMessageSummaryLight, OfficeSuite.Organizer.Wpf.CollectionViews.IGroup<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryLight>
    {
        /// <summary>
        /// TGroup must be both a MailMessageSummaryLight and a group of them. This lets groups
        /// share the message list's element type and the same comparer, as DateGrouping does when
        /// it sorts its groups.
        /// </summary>
        public MailMessagesCollectionView(List<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryLight> sortedList, IComparer<OfficeSuite.Mail.Storage.Entities.MailMessageSummaryLight> comparer, OfficeSuite.Organizer.Wpf.CollectionViews.IGrouping<TGroup, OfficeSuite.Mail.Storage.Entities.MailMessageSummaryLight> grouping) : base(sortedList, comparer, grouping)
        {
        }
    }
}
