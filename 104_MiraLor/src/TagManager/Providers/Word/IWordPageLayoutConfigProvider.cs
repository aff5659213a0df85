namespace MiraLor.TagManager.Providers.Word;

/// <summary>
/// Provides Word Page Layout Configuration
/// </summary>
public interface IWordPageLayoutConfigProvider
{
    /// <summary>
    /// Gets Word Page Layout Version
    /// </summary>
    int GetWordPageLayoutVersion();
}
