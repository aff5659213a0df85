using System;
using System.IO;

namespace OfficeSuite.Organizer.Core.Utils
{
    /// <summary>
    /// Generates the full path for a new and available file.
    /// </summary>
    public class FilePathGenerator
    {
        private readonly string directoryPath;
        private readonly string extension;

        /// <summary>
        /// FilePathGenerator
        /// </summary>
        /// <param name="directoryPath">The directory path where file will be placed.</param>
        /// <param name="extension">The file ectension</param>
        public FilePathGenerator(string directoryPath, string extension)
        {
            this.directoryPath = directoryPath;
            this.extension = extension;
        }

        /// <summary>
        /// Replaces every character the platform disallows in file names with the replacement
        /// string; null or empty input returns an empty string.
        /// </summary>
        private string ReplaceIllegalCharsInFileName(string fileName, string replacementChar)
        {
            string newValue = string.Empty;

            if (!string.IsNullOrEmpty(fileName))
            {
                newValue = fileName;

                foreach (char invalidChar in Path.GetInvalidFileNameChars())
                {
                    newValue = newValue.Replace(invalidChar.ToString(), replacementChar);
                }

                return newValue;
            }

            return newValue;
        }
    }
}
