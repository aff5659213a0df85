/*
 * Minimal calendar event row for identity, version and sync bookkeeping. Every setter goes through
 * the inherited SetProperty helper, and Id comes from BaseDbEntity.
 */
using OfficeSuite.Storage.Data;
using OfficeSuite.Organizer.Common.Enums;
namespace OfficeSuite.Calendar.Storage.Entities
{
	public class CalendarEventLight : BaseDbEntity
	{
		private string uniqueIdentifier;
		/// <summary>
		/// Virtual, as is VersionIdentifier, so subclasses can override these two. The sync,
		/// version and folder properties cannot be overridden.
		/// </summary>
		public virtual string UniqueIdentifier
		{
			get => uniqueIdentifier;
			set => SetProperty(ref uniqueIdentifier, value);
		}

		private string versionIdentifier;
		public virtual string VersionIdentifier
		{
			get => versionIdentifier;
			set => SetProperty(ref versionIdentifier, value);
		}

		private SyncFlag syncFlag;
		public SyncFlag SyncFlag
		{
			get => syncFlag;
			set => SetProperty(ref syncFlag, value);
		}
		private long localVersion;
		public long LocalVersion
		{
			get => localVersion;
			set => SetProperty(ref localVersion, value);
		}
		private int folderId;
		public int FolderId
		{
			get => folderId;
			set => SetProperty(ref folderId, value);
		}
	}
}
