/*
 * Holds one mail folder row with per-column change tracking and partial loading from DataItem.
 * Each getter first calls VerifyPartialRead with its column bit. Each setter calls
 * OnBeforeSetterInvoked, then stores the value and ORs the column into modificationBits when the
 * value differs or the column was never loaded; in the second case it also clears that column's
 * partial-read flag. The internal constructor fills the fields directly, so a freshly filled
 * folder carries no modification bits. The flag helpers, HasSubfolders and IsRoot all go through
 * the tracked properties, and only IsChecked sits outside this scheme.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Data;
namespace OfficeSuite.Mail.Storage.Entities;

/// <summary>
/// Every public state member except IsChecked reads or writes through a column bit. The getter
/// masks run from 0x2 to 0x8000, one bit per property in declaration order.
/// </summary>
public class Folder : DataItem, IHasRemoteId, IHasReadOnlyRemoteId, IHasRemoteVersionId, IFolder, IHasParentFolderId,
	IHasReadOnlyParentFolderId, IHasFolderFlags, IHasReadOnlyFolderFlags, IHasSubfoldersCount, IHasReadOnlySubfoldersCount,
	IHasUid, IHasLocal, IHasIsRoot
{
	private ulong? parentFolderId;
	private string name;
	private long uidValidity;
	private bool local;
	private MailFolderAttributes folderAttributes;
	private FolderFlags folderFlags;
	private long highestModSeq;
	private string remoteName;
	private bool isNamespace;
	private bool isExpanded;
	private DateTime? lastSyncDateUtc;
	private string remoteId;
	private string remoteVersionId;
	private ulong subfoldersCount;
	private ulong unreadCount;
	/// <summary>
	/// Reads through the SubfoldersCount getter, so it needs that column loaded; any nonzero count,
	/// such as 3, gives true.
	/// </summary>
	public bool HasSubfolders => SubfoldersCount != 0;
	/// <summary>
	/// A folder with no parent id counts as root, but a parent id of 0 still has a value, so that
	/// folder is not root.
	/// </summary>
	public bool IsRoot => !ParentFolderId.HasValue;

	/// <summary>
	/// Adds bits through the FolderFlags property, so the change is tracked; if every bit in ops is
	/// already set and the column is loaded, nothing is marked modified.
	/// </summary>
	public void SetFolderFlags(FolderFlags ops) => FolderFlags |= ops;

	/// <summary>
	/// Removes only the bits in ops: flags 0b0101 cleared with 0b0100 become 0b0001. If those bits
	/// are already clear and the column is loaded, the column stays unmodified.
	/// </summary>
	public void ClearFolderFlags(FolderFlags ops) => FolderFlags &= ~ops;

	/// <summary>
	/// Plain state with no column bit: it is never checked for partial reads and never marks the
	/// folder modified.
	/// </summary>
	public bool? IsChecked { get; set; }

	/// <summary>
	/// Assigns fields directly and bypasses the setters, so nothing is flagged as modified and no
	/// partial-read flag is cleared.
	/// </summary>
	internal Folder(ulong? parentFolderId,
		string name,
		long uidValidity,
		bool local,
		MailFolderAttributes folderAttributes,
		FolderFlags folderFlags,
		long highestModSeq,
		string remoteName,
		bool isNamespace,
		bool isExpanded,
		DateTime? lastSyncDateUtc,
		string remoteId,
		string remoteVersionId,
		ulong subfoldersCount,
		ulong unreadCount)
	{
		this.parentFolderId = parentFolderId;
		this.name = name;
		this.uidValidity = uidValidity;
		this.local = local;
		this.folderAttributes = folderAttributes;
		this.folderFlags = folderFlags;
		this.highestModSeq = highestModSeq;
		this.remoteName = remoteName;
		this.isNamespace = isNamespace;
		this.isExpanded = isExpanded;
		this.lastSyncDateUtc = lastSyncDateUtc;
		this.remoteId = remoteId;
		this.remoteVersionId = remoteVersionId;
		this.subfoldersCount = subfoldersCount;
		this.unreadCount = unreadCount;
	}

	/// <summary>
	/// Leaves every field at its default; only values written through the setters are tracked.
	/// </summary>
	public Folder()
	{
	}

	public ulong? ParentFolderId
	{
		get
		{
			// Checks that this column was read before returning the field. Keep each getter's
			// literal bit in step with the FolderColumn value that its setter uses for the same
			// property.
			base.VerifyPartialRead(0x2ul);
			return this.parentFolderId;
		}
		set
		{
			// Called before any comparison, so it runs even when the write turns out to change
			// nothing.
			this.OnBeforeSetterInvoked();
			bool isPropertyLoaded = IsPropertyLoaded((ulong)FolderColumn.ParentFolderId);
			var newValue = value;
			ulong? currentValue = this.parentFolderId;
			// Compares the nullable by hand, checking both the value and HasValue. This way null
			// to 0 counts as a change, even though GetValueOrDefault gives 0 for both. An unloaded
			// column forces the write whatever the values are.
			if (newValue.GetValueOrDefault() != currentValue.GetValueOrDefault() || newValue.HasValue != currentValue.HasValue || !isPropertyLoaded)
			{
				// Marks the column dirty; bits build up across setters and nothing here clears
				// them.
				this.modificationBits |= (ulong)FolderColumn.ParentFolderId;
				this.parentFolderId = value;

				// Happens only on the first write to an unloaded column; once the column is
				// loaded, later writes skip this call.
				if (!isPropertyLoaded)
				{
				  	this.ClearPartialReadFlag((ulong)FolderColumn.ParentFolderId);
				}
			}
		}
	}

	public string Name
	{
		get
		{
			base.VerifyPartialRead(0x4ul);
			return this.name;
		}
		set
		{
			this.OnBeforeSetterInvoked();
			bool isPropertyLoaded = IsPropertyLoaded((ulong)FolderColumn.Name);
			// String != compares ordinally, so a change of letter case alone marks Name modified.
			if (value != this.name || !isPropertyLoaded)
			{
				this.modificationBits |= (ulong)FolderColumn.Name;
				this.name = value;

				if (!isPropertyLoaded)
				{
				  	this.ClearPartialReadFlag((ulong)FolderColumn.Name);
				}
			}
		}
	}

	public long UidValidity
	{
		get
		{
			base.VerifyPartialRead(0x8ul);
			return this.uidValidity;
		}
		set
		{
			this.OnBeforeSetterInvoked();
			bool isPropertyLoaded = IsPropertyLoaded((ulong)FolderColumn.UidValidity);
			if (value != this.uidValidity || !isPropertyLoaded)
			{
				this.modificationBits |= (ulong)FolderColumn.UidValidity;
				this.uidValidity = value;

				if (!isPropertyLoaded)
				{
				  	this.ClearPartialReadFlag((ulong)FolderColumn.UidValidity);
				}
			}
		}
	}

	public bool Local
	{
		get
		{
			base.VerifyPartialRead(0x10ul);
			return this.local;
		}
		set
		{
			this.OnBeforeSetterInvoked();
			bool isPropertyLoaded = IsPropertyLoaded((ulong)FolderColumn.Local);
			if (value != this.local || !isPropertyLoaded)
			{
				this.modificationBits |= (ulong)FolderColumn.Local;
				this.local = value;

				if (!isPropertyLoaded)
				{
				  	this.ClearPartialReadFlag((ulong)FolderColumn.Local);
				}
			}
		}
	}

	public MailFolderAttributes FolderAttributes
	{
		get
		{
			base.VerifyPartialRead(0x20ul);
			return this.folderAttributes;
		}
		set
		{
			this.OnBeforeSetterInvoked();
			bool isPropertyLoaded = IsPropertyLoaded((ulong)FolderColumn.FolderAttributes);
			if (value != this.folderAttributes || !isPropertyLoaded)
			{
				this.modificationBits |= (ulong)FolderColumn.FolderAttributes;
				this.folderAttributes = value;

				if (!isPropertyLoaded)
				{
				  	this.ClearPartialReadFlag((ulong)FolderColumn.FolderAttributes);
				}
			}
		}
	}

	public FolderFlags FolderFlags
	{
		get
		{
			base.VerifyPartialRead(0x40ul);
			return this.folderFlags;
		}
		set
		{
			this.OnBeforeSetterInvoked();
			bool isPropertyLoaded = IsPropertyLoaded((ulong)FolderColumn.FolderFlags);
			if (value != this.folderFlags || !isPropertyLoaded)
			{
				this.modificationBits |= (ulong)FolderColumn.FolderFlags;
				this.folderFlags = value;

				if (!isPropertyLoaded)
				{
				  	this.ClearPartialReadFlag((ulong)FolderColumn.FolderFlags);
				}
			}
		}
	}

	public long HighestModSeq
	{
		get
		{
			base.VerifyPartialRead(0x80ul);
			return this.highestModSeq;
		}
		set
		{
			this.OnBeforeSetterInvoked();
			bool isPropertyLoaded = IsPropertyLoaded((ulong)FolderColumn.HighestModSeq);
			if (value != this.highestModSeq || !isPropertyLoaded)
			{
				this.modificationBits |= (ulong)FolderColumn.HighestModSeq;
				this.highestModSeq = value;

				if (!isPropertyLoaded)
				{
				  	this.ClearPartialReadFlag((ulong)FolderColumn.HighestModSeq);
				}
			}
		}
	}

	public string RemoteName
	{
		get
		{
			base.VerifyPartialRead(0x100ul);
			return this.remoteName;
		}
		set
		{
			this.OnBeforeSetterInvoked();
			bool isPropertyLoaded = IsPropertyLoaded((ulong)FolderColumn.RemoteName);
			if (value != this.remoteName || !isPropertyLoaded)
			{
				this.modificationBits |= (ulong)FolderColumn.RemoteName;
				this.remoteName = value;

				if (!isPropertyLoaded)
				{
				  	this.ClearPartialReadFlag((ulong)FolderColumn.RemoteName);
				}
			}
		}
	}

	public bool IsNamespace
	{
		get
		{
			base.VerifyPartialRead(0x200ul);
			return this.isNamespace;
		}
		set
		{
			this.OnBeforeSetterInvoked();
			bool isPropertyLoaded = IsPropertyLoaded((ulong)FolderColumn.IsNamespace);
			if (value != this.isNamespace || !isPropertyLoaded)
			{
				this.modificationBits |= (ulong)FolderColumn.IsNamespace;
				this.isNamespace = value;

				if (!isPropertyLoaded)
				{
				  	this.ClearPartialReadFlag((ulong)FolderColumn.IsNamespace);
				}
			}
		}
	}

	public bool IsExpanded
	{
		get
		{
			base.VerifyPartialRead(0x400ul);
			return this.isExpanded;
		}
		set
		{
			this.OnBeforeSetterInvoked();
			bool isPropertyLoaded = IsPropertyLoaded((ulong)FolderColumn.IsExpanded);
			if (value != this.isExpanded || !isPropertyLoaded)
			{
				this.modificationBits |= (ulong)FolderColumn.IsExpanded;
				this.isExpanded = value;

				if (!isPropertyLoaded)
				{
				  	this.ClearPartialReadFlag((ulong)FolderColumn.IsExpanded);
				}
			}
		}
	}

	public DateTime? LastSyncDateUtc
	{
		get
		{
			base.VerifyPartialRead(0x800ul);
			return this.lastSyncDateUtc;
		}
		set
		{
			this.OnBeforeSetterInvoked();
			var isPropertyLoaded = IsPropertyLoaded((ulong)FolderColumn.LastSyncDateUtc);
			var newValue = value;
			DateTime? currentValue = this.lastSyncDateUtc;
			// Compares HasValue first and the values only when both are set, so null to null is no
			// change. DateTime equality looks only at ticks, so the same instant with a different
			// Kind counts as unchanged.
			if (newValue.HasValue != currentValue.HasValue || (newValue.HasValue && newValue.GetValueOrDefault() != currentValue.GetValueOrDefault()) || !isPropertyLoaded)
			{
				this.modificationBits |= (ulong)FolderColumn.LastSyncDateUtc;
				this.lastSyncDateUtc = value;
 
 				if (!isPropertyLoaded)
				{
				  	this.ClearPartialReadFlag((ulong)FolderColumn.LastSyncDateUtc);
				}
			}
		}
	}

	public string RemoteId
	{
		get
		{
			base.VerifyPartialRead(0x1000ul);
			return this.remoteId;
		}
		set
		{
			OnBeforeSetterInvoked();
			var isPropertyLoaded = IsPropertyLoaded((ulong)FolderColumn.RemoteId);
			if (value != remoteId || !isPropertyLoaded)
			{
				modificationBits |= (ulong)FolderColumn.RemoteId;
				remoteId = value;

				if (!isPropertyLoaded)
				{
				    ClearPartialReadFlag((ulong)FolderColumn.RemoteId);
				}
			}
		}
	}

	public string RemoteVersionId
	{
		get
		{
			base.VerifyPartialRead(0x2000ul);
			return this.remoteVersionId;
		}
		set
		{
			OnBeforeSetterInvoked();
			var isPropertyLoaded = IsPropertyLoaded((ulong)FolderColumn.RemoteVersionId);
			if (value != remoteVersionId || !isPropertyLoaded)
			{
				modificationBits |= (ulong)FolderColumn.RemoteVersionId;
				remoteVersionId = value;

				if (!isPropertyLoaded)
				{
				    ClearPartialReadFlag((ulong)FolderColumn.RemoteVersionId);
				}
			}
		}
	}

	public ulong SubfoldersCount
	{
		get
		{
			base.VerifyPartialRead(0x4000ul);
			return subfoldersCount;
		}
		set
		{
			OnBeforeSetterInvoked();
			var isPropertyLoaded = IsPropertyLoaded((ulong)FolderColumn.SubfoldersCount);
			if (value != subfoldersCount || !isPropertyLoaded)
			{
				modificationBits |= (ulong)FolderColumn.SubfoldersCount;
				subfoldersCount = value;

				if (!isPropertyLoaded)
				{
				    ClearPartialReadFlag((ulong)FolderColumn.SubfoldersCount);
				}
			}
		}
	}

	public ulong UnreadCount
	{
		get
		{
			base.VerifyPartialRead(0x8000ul);
			return unreadCount;
		}
		set
		{
			OnBeforeSetterInvoked();
			var isPropertyLoaded = IsPropertyLoaded((ulong)FolderColumn.UnreadCount);
			if (value != unreadCount || !isPropertyLoaded)
			{
				modificationBits |= (ulong)FolderColumn.UnreadCount;
				unreadCount = value;

				if (!isPropertyLoaded)
				{
				    ClearPartialReadFlag((ulong)FolderColumn.UnreadCount);
				}
			}
		}
	}
}
