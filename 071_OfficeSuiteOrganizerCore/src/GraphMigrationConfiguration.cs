/*
 * Holds a single flag for the migration, off by default.
 */
namespace OfficeSuite.Organizer.Core
{
	public class GraphMigrationConfiguration
	{
		public bool IsEnabled { get; set; } = default;
	}
}
