/*
 * Gives read-only access to a view mode settings string, whatever JSON key held it.
 */
namespace OfficeSuite.TagManager.ViewMode
{
    public interface IViewModeGroupJsonConfig
    {
        string ViewModeSettings { get; }
    }
}
