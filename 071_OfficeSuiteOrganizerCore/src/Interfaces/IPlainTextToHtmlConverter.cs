using System.Diagnostics.CodeAnalysis;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    /// <summary>
    /// Describes a plain text to HTML converter.
    /// </summary>
    public interface IPlainTextToHtmlConverter
    {
        /// <summary>
        /// Determines if the plain text is in HTML format
        /// </summary>
        bool IsHtml(string text);

        /// <summary>
        /// Converts a plain text string to HTML format.
        /// </summary>
        [return: NotNullIfNotNull(nameof(plainText))]
        string? Convert(string? plainText, bool isOutputHtmlFragment = false);
    }
}
