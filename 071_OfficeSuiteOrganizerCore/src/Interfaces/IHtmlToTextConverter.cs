using System.Diagnostics.CodeAnalysis;

namespace OfficeSuite.Organizer.Core.Interfaces
{
    /// <summary>
    /// Describes an HTML to text converter.
    /// </summary>
    public interface IHtmlToTextConverter
    {
        /// <summary>
        /// Converts an HTML string to plain text.
        /// </summary>
        [return: NotNullIfNotNull(nameof(html))]
        string? Convert(string? html);
    }
}
