/*
 * Pairs a required, non-null Group with a mutable list of its GroupContact entries, which starts
 * empty.
 */
using System;
using System.Collections.Generic;
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Core.Data
{
	public class GroupWithContacts
	{
		public GroupWithContacts(Group group)
		{
			Group = group ?? throw new ArgumentNullException(nameof(group));
		}

		public Group Group { get; }

		public IList<GroupContact> Contacts { get; } = new List<GroupContact>();
	}
}
