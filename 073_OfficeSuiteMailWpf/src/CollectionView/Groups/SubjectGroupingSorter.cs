/*
 * Groups mail summaries by subject text. SubjectGrouping creates a SubjectGroup the first time Get
 * sees a subject, matches keys without regard to case, and reuses the group afterwards. Each group
 * stores the subject in its own Subject, the field SubjectComparer sorts on.
 * CompositeSubjectComparer wraps SubjectComparer as its only comparer.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.CollectionView.Comparers;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Wpf.CollectionView;

using GroupingUnit = OfficeSuite.Organizer.Wpf.CollectionView.Grouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.SubjectGroup>;
using Option = OfficeSuite.Organizer.Wpf.CollectionView.IGrouping<OfficeSuite.Mail.Wpf.CollectionView.Groups.SubjectGroup, OfficeSuite.Mail.Storage.Entities.MailMessageSummaryLight>;

namespace OfficeSuite.Mail.Wpf.CollectionView.Groups
{
	internal sealed class CompositeSubjectComparer : MailMessageCompositeComparer
	{
		public CompositeSubjectComparer(Framework.SortDirection sortDirection)
			: base(
				new List<IComparer<MailMessageSummaryLight>>
				{
					new SubjectComparer(sortDirection) //Subject
				}
			)
		{

		}
	}

	internal sealed class SubjectGroup : BaseGroup<SubjectGroup>
	{
		internal SubjectGroup(GroupingUnit groupObserver, string subject) : base(groupObserver)
		{
			base.Subject = subject;
		}

		public override bool Contains(MailMessageSummaryLight item)
		{
			// Membership ignores case, and Get keys groups by subject ignoring case as well.
			return UnicodeNoCaseSqlCollation.Compare(Subject, item.Subject) == 0;
		}
	}

	internal sealed class SubjectGrouping : GroupingUnit, Option, IGroupObservable<SubjectGroup>
	{
		private readonly Dictionary<string, SubjectGroup> groups = new Dictionary<string, SubjectGroup>(StringComparer.OrdinalIgnoreCase);

		public SubjectGroup Get(MailMessageSummaryLight item)
		{
			// A null subject is keyed as the empty string, so messages without a subject share one
			// group.
			string subject = item.Subject ?? string.Empty;

			if (!groups.ContainsKey(subject))
			{
				// The first spelling seen becomes the group's Subject, so "Hello" and then "HELLO"
				// both land in a group whose Subject is "Hello".
				groups.Add(subject, new SubjectGroup(this, subject));
			}
			return groups[subject];
		}
	}
}
