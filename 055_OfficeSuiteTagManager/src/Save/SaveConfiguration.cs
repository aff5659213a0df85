/*
 * Holds the watermark-on-save flag behind ISaveConfiguration. Unlike the other settings types, its
 * property can still be set after construction.
 */
namespace OfficeSuite.TagManager.Save;

public class SaveConfiguration : ISaveConfiguration
{
    public SaveConfiguration(bool saveWithWatermark)
    {
        this.SaveWithWatermark = saveWithWatermark;
    }

    public bool SaveWithWatermark { get; set; }
}
