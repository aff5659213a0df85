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
	CacheValues = Cached,
	AllowCaching = Cached,
	ReadOnly = 0x80,
	CreateUniqueIdProvider = 0x100,
	DefaultCommandTimeout = 0x200,
	ThrowExceptionOnParsingError = 0x400,
	ThrowExceptionOnMissingEntity = 0x800,
	DisableNotifyChangeCaching = 0x1000,
	Ordered = 0x2000,
	OneParentFolder = 0x4000,
	Logging = 0x8000,
	EnableModificationTracking = 0x10000,
	Synchronize = 0x20000,
	DoNotCacheAllData = 0x40000,
	All = DisableCache | AutoIncrementedPrimaryKey | Cached | Transactionable | AccessRestricted | PreserveNextId | ReadOnly
		| CreateUniqueIdProvider | DefaultCommandTimeout | ThrowExceptionOnParsingError | ThrowExceptionOnMissingEntity | DisableNotifyChangeCaching
		| Ordered | OneParentFolder | Logging | EnableModificationTracking | Synchronize | DoNotCacheAllData,
	/// <summary>
	/// The database gives inserted items their ids, as InsertIdentity.
	/// </summary>
	ReturnGeneratedIds = AutoIncrementedPrimaryKey,
	UseReadCache = Cached,
	NoChangeTracking = 0x80000,
	ForceNText = 0x100000,
	ForceInteger = 0x200000
}
