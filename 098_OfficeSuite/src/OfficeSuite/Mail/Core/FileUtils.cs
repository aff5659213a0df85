/*
 * Cleans up file names. It trims a name to at most 259 characters while keeping its extension, and
 * it removes or replaces characters the platform forbids in file names.
 */
namespace OfficeSuite.Mail.Core {
    using System;
    using System.IO;

    public class FileUtils : IFileUtils {

        private const int MaxFileLength = 259;

        public string TrimToMaxFileLength(string fullName) {
            var extension = Path.GetExtension(fullName) ?? string.Empty;
            var fileName = fullName.Substring(0, fullName.Length - extension.Length);
            // Only the base name is cut. For a 300-character name ending in ".txt", 296 base
            // characters become 255, giving 259 in total.
            return fileName.Substring(0, Math.Min(MaxFileLength - extension.Length, fileName.Length)) + extension;
        }

        public string RemoveIllegalCharsFromFileName(string fileName) {
            var result =string.Empty;
            // Null or empty input returns an empty string instead of throwing.
            if (!string.IsNullOrEmpty(fileName)) {
                result = fileName;
                foreach (var c in Path.GetInvalidFileNameChars()) {
                    result = result.Replace(c.ToString(), "");
                }
                return result;
            }
            return result;
        }

        public string ReplaceIllegalCharsInFileName(string fileName, char replacementChar) {
            var result = string.Empty;
            if (!string.IsNullOrEmpty(fileName)) {
                result = fileName;
                foreach (var c in Path.GetInvalidFileNameChars()) {
                    // Each invalid character is swapped one for one, so the name's length is kept.
                    result = result.Replace(c, replacementChar);
                }
                return result;
            }
            return result;
        }
    }
}
