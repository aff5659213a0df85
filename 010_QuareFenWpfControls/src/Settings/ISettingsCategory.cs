/*
 * Declares a contract that exposes a read-only Name of any object type.
 */
namespace QuareFen.Wpf.Controls.Settings
{
	public interface ISettingsCategory
	{
		object Name { get; }
	}
}
