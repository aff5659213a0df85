/*
 * String helpers for relative paths that treat a trailing separator as the mark of a directory.
 * They also build unique temporary file names.
 */
namespace Synchronizer.Common.Extensions
{
    using System;
    using System.IO;

    public static class PathExtensions
    {
        public static string GetRelativePath(this string rootPath, string fullPath)
        {
            // Prefix check that also requires a separator at the boundary, so "C:\ab" does not
            // match root "C:\a".
            if (!fullPath.StartsWith(rootPath)
                || (rootPath.Length > 0 && fullPath.Length > rootPath.Length
                    && rootPath[rootPath.Length - 1] != Path.DirectorySeparatorChar
                    && rootPath[rootPath.Length - 1] != Path.AltDirectorySeparatorChar
                    && fullPath[rootPath.Length] != Path.DirectorySeparatorChar
                    && fullPath[rootPath.Length] != Path.AltDirectorySeparatorChar))
            {
                throw new ArgumentException("Could not find rootPath in fullPath when calculating relative path.");
            }

            // TrimStart drops the separator at the boundary whether or not the root ended with
            // one: root "C:\data" and "C:\data\x\y.txt" give "x\y.txt". Equal strings give "".
            return fullPath.Substring(rootPath.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        public static string GetDirectoryName(this string path)
        {
            var dirname = Path.GetDirectoryName(CleanDirSuffix(path));
            // "a\b\" is cleaned to "a\b", its parent is "a", and "a\" is returned. A top-level
            // entry gets "" with no separator added.
            return dirname == string.Empty ? string.Empty : dirname + Path.DirectorySeparatorChar;
        }

        public static string SwitchTypeOfSuffixedRelativePath(string suffixedRelativePath, bool isDirectory)
        {
            // isDirectory describes the input, so the result has the opposite form: "a\" becomes
            // "a", and the file "a" becomes "a\".
            return isDirectory ? CleanDirSuffix(suffixedRelativePath) : $"{suffixedRelativePath}{Path.DirectorySeparatorChar}";
        }

        public static string CleanDirSuffix(string relativePath)
        {
            // Removes at most one trailing separator, and only the primary one.
            return relativePath.EndsWith(Path.DirectorySeparatorChar.ToString()) ? relativePath.Substring(0, relativePath.Length - 1) : relativePath;
        }

        public static string GenerateTempName(this string fileName)
        {
            var name = Path.GetFileNameWithoutExtension(fileName);
            var result = name + $" ({Guid.NewGuid()})";
            var extension = Path.GetExtension(fileName) ?? string.Empty;

            var length = result.Length + extension.Length;
            // The appended " (guid)" is always 39 characters, so the name is cut to keep the total
            // at 255. For a 250-character name with ".txt", 293 − 255 = 38 characters are removed,
            // and 212 + 39 + 4 = 255.
            if (length > 255)
            {
                var charsToRemove = length - 255;
                name = name.Substring(0, name.Length - charsToRemove);
                result = name + $" ({Guid.NewGuid()})";
            }

            return result + extension;
        }
    }
}
