/*
 * Describes a folder update by extending FolderAction with a set of names for the properties that
 * changed.
 */
using System.Collections.Generic;
using NodaTime;
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Organizer.Core.Messages
{
	public class FolderUpdatedEventArgs<TFolder> : FolderAction<TFolder> where TFolder : FolderBase
	{
		public HashSet<string> UpdatedProperties { get; set; }
	}
}
