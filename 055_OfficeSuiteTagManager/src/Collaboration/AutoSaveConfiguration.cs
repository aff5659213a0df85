/*
 * Holds one auto-save flag fixed at construction; the shared Default instance has auto-save off.
 */
namespace OfficeSuite.TagManager.Collaboration;

public class AutoSaveConfiguration
{
    public AutoSaveConfiguration(bool isAutoSaveEnabled)
    {
        AutoSaveEnabled = isAutoSaveEnabled;
    }

    public bool AutoSaveEnabled { get; }

    public static AutoSaveConfiguration Default { get; } = new(false);
}
