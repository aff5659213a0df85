using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Localization;

namespace MiraLor.Controls.FileMenuWindow.SaveAs.ViewModels
{
    /// <summary>
    /// One entry of the Save As type list, made from a save extension key such as "*.docx" (or
    /// "*.htm;*.html" for a type with several extensions), or a key whose localized value is a
    /// filter such as "PDF files|*.pdf".
    /// </summary>
    public class FileType
    {
        public FileType(string extension)
        {
            Extension = extension;
            FileExtenstions = extension.Localize().Split(';')
                .Select(part => part.Substring(part.IndexOf('*') + 1).Trim().ToLower())
                .ToList();
        }

        /// <summary>The key the type was made from.</summary>
        public string Extension { get; }

        /// <summary>The extensions with their dot, such as ".docx"; the first is the one a saved file gets.</summary>
        public IReadOnlyList<string> FileExtenstions { get; }

        public bool HasAllFilesExtension => FileExtenstions.Contains(".*");

        public string Name => string.Join(", ", FileExtenstions);

        public bool ContainsFileExtension(string fileExtension, IEqualityComparer<string> comparer) =>
            FileExtenstions.Contains(fileExtension, comparer);

        public override string ToString() => Name;
    }

    public static class FileFiltersUtils
    {
        /// <summary>One FileType a save extension key; a null list gives none.</summary>
        public static IEnumerable<FileType> SplitFilter(IEnumerable<string> fileExtensions) =>
            (fileExtensions ?? Enumerable.Empty<string>()).Select(key => new FileType(key)).ToList();
    }
}
