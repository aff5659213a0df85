namespace MiraLor.ViewModels.Translation
{
    /// <summary>
    /// How the last document translation ended: translated, an empty result from the service, or
    /// any other failure.
    /// </summary>
    public enum TranslateResult
    {
        ok,
        other,
        emptyResult
    }
}
