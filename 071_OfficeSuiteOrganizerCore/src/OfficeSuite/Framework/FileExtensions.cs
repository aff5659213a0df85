using System;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Framework
{
    /// <summary>
    /// The file types a file dialog offers, one entry an extension (with its dot), in the order the
    /// dialog lists them; IndexOf gives an extension's place in that list.
    /// </summary>
    public class FileExtensions
    {
        public const string Ics = ".ics";
        public const string Vcf = ".vcf";

        public static FileExtensions Images => From(".png", ".jpg", ".jpeg", ".gif", ".bmp");

        public static FileExtensions PstOst => From(".pst", ".ost");

        private FileExtensions(IReadOnlyList<string> extensions)
        {
            Extensions = extensions;
        }

        public IReadOnlyList<string> Extensions { get; }

        public static FileExtensions From(params string[] extensions) => new FileExtensions(extensions);

        /// <summary>
        /// The extension's place in the list, ignoring case and a missing dot; -1 when it is not there.
        /// </summary>
        public int IndexOf(string extension)
        {
            if (string.IsNullOrEmpty(extension))
            {
                return -1;
            }

            string withDot = extension.StartsWith(".") ? extension : "." + extension;
            for (int i = 0; i < Extensions.Count; i++)
            {
                if (string.Equals(Extensions[i], withDot, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// The filter text of a Win32 file dialog: "*.png|*.png|*.jpg|*.jpg", one pair an extension.
        /// </summary>
        public string ToFilter() => string.Join("|", Extensions.Select(e => "*" + e + "|*" + e));
    }
}
