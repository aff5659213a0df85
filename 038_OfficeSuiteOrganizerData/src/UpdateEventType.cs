/*
 * The kind of row change in a SQLite update notification, numbered as SQLite numbers them.
 */
namespace OfficeSuite.Organizer.Data;

public enum UpdateEventType
{
	Delete = 9,
	Insert = 18,
	Update = 23
}
