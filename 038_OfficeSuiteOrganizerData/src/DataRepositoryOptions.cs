using System;

namespace OfficeSuite.Organizer.Data;

[Flags]
public enum DataRepositoryOptions
{
	/// <summary>
	/// None and Default are both 0x1, so HasFlag(None) is false for a value of 0.
	/// </summary>
	None = 0x1,
	DisableCache = 0x2,
	AutoIncrementedPrimaryKey = 0x4,
	Default = 0x1,
	/// <summary>
	/// The database gives inserted items their ids.
	/// </summary>
	InsertIdentity = AutoIncrementedPrimaryKey,
	/// <summary>
	/// Items read are cached, as they are unless DisableCache is given.
	/// </summary>
	Cached = 0x8,
	CashingEnabled = Cached,
	Caching = Cached,
	ItemCaching = Cached,
	CacheItems = Cached,
	/// <summary>
	/// Writes join the transaction that the calling thread has open on the data context.
	/// </summary>
	Transactionable = 0x10,
	AccessRestricted = 0x20,
	PreserveNextId = 0x40,
	Ordered = 0x80,
	OneParentFolder = 0x100,
	Logging = 0x200,
	EnableModificationTracking = 0x400,
	Synchronize = 0x800,
	DoNotCacheAllData = 0x1000
}
