namespace QuareFen.Windows.CommandLine;

/// <summary>
/// Provides a method for determining whether a file is a user template.
/// </summary>
public interface IUserTemplateDocumentManager
{
    /// <summary>
    /// Determines whether the saved file is a user template from the <see cref="TemplateLiterals.UserTemplatesFolderName"/> folder.
    /// </summary>
    /// <param name="fileName">The name or path of the file to check.</param>
    /// <returns><c>true</c> if the file is a user template; otherwise, <c>false</c>.</returns>
    bool IsUserTemplateDocument(string fileName);
}
