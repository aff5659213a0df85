/*
 * Copies the deserialized auto-save flag into a new AutoSaveConfiguration, passing it as
 * isAutoSaveEnabled.
 */
namespace OfficeSuite.TagManager.Collaboration
{
    public class JsonToAutoSaveConfigConverter
    {
        public AutoSaveConfiguration Convert(AutoSaveJsonConfiguration config)
        {
            return new AutoSaveConfiguration(
                isAutoSaveEnabled: config.AutoSaveEnabled);
        }
    }
}
