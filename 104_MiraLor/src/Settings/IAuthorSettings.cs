/*
 * Persisted author choice: an optional default AuthorType and a custom author name string.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings
{
    [GenerateSettingsRepositoryExtensionMethods("IAuthorSettings")]
    public interface IAuthorSettings : ISettings
    {
        AuthorType? DefaultAuthor { get; set; }
        string CustomAuthorName { get; set; }
    }
}
