/*
 * Two translation operations: Translate (0, the default) and Download (1).
 */
#nullable enable

namespace MiraLor.ViewModels.Translation
{
    public enum TranslationOperationType
    {
        Translate,
        Download
    }
}
