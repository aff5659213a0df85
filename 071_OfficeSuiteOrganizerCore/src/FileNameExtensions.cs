/*
 * Finds a file name not yet present in a directory by adding a growing counter in parentheses to
 * the base name.
 */
using System.IO;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.Core
{
    public static class FileNameExtensions
    {
        public static FileName GenerateNonExistingFileName(this FileName fileName, string directoryPath)
        {
            var newFileName = fileName;
            var fileNamingIndex = 1;
            while (File.Exists(Path.Combine(directoryPath, newFileName.Name)))
            {
                // Each try is rebuilt from the original name, so base "a" gives "a (1)", then "a
                // (2)", keeping the extension. Once the counter exceeds 500, it throws
                // InvalidOperationException.
                newFileName = new FileName($"{fileName.WithoutExtension} ({fileNamingIndex})", fileName.Extension);
                fileNamingIndex++;
                // If someone gets to 500 duplicates of the a file with same name I surrender!
                if (fileNamingIndex > 500)
                    throw new System.InvalidOperationException("Cannot generate valid file name");
            }

            return newFileName;
        }
    }
}
