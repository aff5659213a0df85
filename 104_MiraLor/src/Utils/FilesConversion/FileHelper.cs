/*
 * Returns a path's extension without its dot in invariant upper case, and throws ArgumentException
 * for null or empty paths.
 */
using System;
using System.IO;

namespace MiraLor.Utils.FilesConversion
{
    public static class FileHelper
    {
        public static string GetUpperCaseFileExtension(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentException("File path cannot be null or empty.", nameof(filePath));
            }

            // Example: "report.pdf" gives "PDF".
            return Path.GetExtension(filePath).TrimStart('.').ToUpperInvariant();
        }
    }
}
