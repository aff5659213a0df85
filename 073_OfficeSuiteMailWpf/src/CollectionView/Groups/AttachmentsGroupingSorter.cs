/*
 * Groups mail summaries by whether they have attachments. CompositeAttachmentComparer wraps
 * AttachmentsComparer as its only comparer. AttachmentsGrouping creates both groups up front, one
 * for each answer, and Get hands each message to the group whose HasAttachments equals the
 * message's. Each group is itself a message summary whose AttachmentsCountCache is 1 or 0.
 */
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.CollectionView.Comparers;
using OfficeSuite.Organizer.Wpf.CollectionView;

using GroupingUnit = OfficeSuite.Organizer.Wpf.CollectionView.Grouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.AttachmentsGroup>;
using Option = OfficeSuite.Organizer.Wpf.CollectionView.IGrouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.AttachmentsGroup, OfficeSuite.Mail.Storage.Entities.MailMessageSummaryLight>;

namespace OfficeSuite.Mail.Wpf.CollectionView.Groups
{
	internal sealed class CompositeAttachmentComparer : MailMessageCompositeComparer
	{
		public CompositeAttachmentComparer(Framework.SortDirection sortDirection)
			: base(
				new List<IComparer<MailMessageSummaryLight>>
				{
					new AttachmentsComparer(sortDirection) //Has Attachments
				}
			)
		{

		}
	}

	internal sealed class AttachmentsGroup : BaseGroup<AttachmentsGroup>
	{
		internal AttachmentsGroup(GroupingUnit groupObserver, bool hasAttachments) : base(groupObserver)
		{
			AttachmentsCountCache = hasAttachments ? 1 : 0;
		}

		public override bool Contains(MailMessageSummaryLight item)
		{
			return HasAttachments.CompareTo(item.HasAttachments) == 0;
		}
	}

	internal sealed class AttachmentsGrouping : GroupingUnit, Option, IGroupObservable<AttachmentsGroup>
	{
		private readonly AttachmentsGroup[] groups;

		public AttachmentsGrouping()
		{
			const bool attachment = true;
			const bool noattachment = false;

			groups = new[] {
				new AttachmentsGroup(this, attachment),
				new AttachmentsGroup(this, noattachment)
			};
		}

		public AttachmentsGroup Get(MailMessageSummaryLight item)
		{
			// The two groups cover both answers, so an item that is not in groups[0] belongs to
			// groups[1]. The swap keeps the last match in front. For items true, true, false, the
			// first two get the attachment group on the first check and the third causes one swap.
			if (!groups[0].Contains(item))
			{
				AttachmentsGroup temp = groups[1];
				groups[1] = groups[0];
				groups[0] = temp;
			}

			return groups[0];
		}
	}
}
