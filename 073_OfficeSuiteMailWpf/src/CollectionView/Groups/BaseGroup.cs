/*
 * Base for group headers. Each group is itself a mail summary, so the same comparers can take it,
 * and its IsExpanded is kept by an Expandable that is tied to its grouping.
 */
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Wpf.CollectionView;
namespace OfficeSuite.Mail.Wpf.CollectionView.Groups
{
	internal abstract class BaseGroup<TGroup> : MailMessageSummaryLight, IGroup<MailMessageSummaryLight>
		where TGroup : class
	{
		private readonly Expandable<TGroup> expanable;

		public BaseGroup(Grouping<TGroup> groupObserver)
		{
			// TGroup is the subclass itself, as in FlagGroup : BaseGroup<FlagGroup>, so the cast
			// yields this group. Any other type argument would make it null.
			expanable = new Expandable<TGroup>(this as TGroup, groupObserver);
		}

		public abstract bool Contains(MailMessageSummaryLight item);

		public bool IsExpanded
		{
			get { return expanable.IsExpanded; }
			set { expanable.IsExpanded = value; }
		}
	}
}
