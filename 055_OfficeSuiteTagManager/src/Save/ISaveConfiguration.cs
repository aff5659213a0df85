/*
 * Contract that states whether saving should apply a watermark.
 */
namespace OfficeSuite.TagManager.Save;

public interface ISaveConfiguration
{
    bool SaveWithWatermark { get; }
}
