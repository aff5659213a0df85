/*
 * Documents app settings: recently used caption formats and user-defined caption labels.
 */
using QuareFen.Configuration;

namespace MiraLor.Settings
{
    public interface IDocumentsSettings
    {
        IItemCollection<ICaptionSettings> LastUsedCaptionNumberFormats { get; }

        IItemCollection<string> CustomCaptionLabels { get; }
    }
}
