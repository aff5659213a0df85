namespace QuareFen.Wpf
{
    /// <summary>
    /// The settings' choice of the user interface's language: the translation callout compares a document's
    /// language with CurrentLanguage.
    /// </summary>
    public interface ILanguageSettingsViewModel
    {
        DisplayLanguageDetails CurrentLanguage { get; }
    }
}
