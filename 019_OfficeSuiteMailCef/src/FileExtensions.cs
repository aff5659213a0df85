using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Framework
{
    /// <summary>
    /// The file types that an open or save dialog offers, in the order of its filter entries.
    /// </summary>
    public class FileExtensions
    {
        public const string Ics = ".ics";

        public const string Vcf = ".vcf";

        private readonly List<string> extensions;

        private FileExtensions(IEnumerable<string> extensions)
        {
            this.extensions = extensions.Select(Normalize).ToList();
        }

        public static FileExtensions Images => From(".png", ".jpg", ".jpeg", ".gif", ".bmp", ".tif", ".tiff", ".ico", ".webp", ".svg");

        public static FileExtensions PstOst => From(".pst", ".ost");

        public IReadOnlyList<string> Extensions => extensions;

        public static FileExtensions From(params string[] extensions)
        {
            return new FileExtensions(extensions);
        }

        /// <summary>
        /// The position of the extension (with or without its dot, in any case), or -1.
        /// </summary>
        public int IndexOf(string extension)
        {
            return string.IsNullOrEmpty(extension) ? -1 : extensions.IndexOf(Normalize(extension));
        }

        private static string Normalize(string extension)
        {
            return "." + extension.Trim().TrimStart('.').ToLowerInvariant();
        }
    }
}
