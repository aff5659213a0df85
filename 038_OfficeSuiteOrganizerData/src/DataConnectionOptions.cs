using System;

namespace OfficeSuite.Organizer.Data;

[Flags]
public enum DataConnectionOptions
{
	/// <summary>
	/// Default is 0x1 rather than 0, so HasFlag(Default) is true only when that bit is set.
	/// </summary>
	Default = 0x1,
	RaiseEvents = 0x2,
	LoadFts5 = 0x4,
	/// <summary>
	/// Waits for a locked database instead of failing, as every connection does (its busy timeout is unbounded).
	/// </summary>
	Blocking = 0x8,
	/// <summary>
	/// An account's main store, and its full-text index store, which needs FTS5.
	/// </summary>
	MainStorage = Default,
	IndexStorage = LoadFts5,
	ReadWrite = Default,
	AttachDataSource = 0x10,
	/// <summary>
	/// The journal is written ahead of the database, as every connection of a data context writes it.
	/// </summary>
	UseWalJournalMode = 0x20,
	UseLiteDataConnection = 0x40
}
