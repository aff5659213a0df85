/*
 * Display settings, holding only the author settings.
 */
namespace MiraLor.Settings
{
    public interface IDisplaySettings
    {
        IOldAuthorSettings Author { get; set; }
    }
}
