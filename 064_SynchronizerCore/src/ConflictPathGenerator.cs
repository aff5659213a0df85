using System.IO;
using Synchronizer.FileSystem;

namespace Synchronizer.Core
{
    /// <summary>
    /// "Report.docx" becomes "Report (conflict).docx", then "Report (conflict 2).docx" and so on while
    /// that name is taken; a directory keeps its whole name before the suffix.
    /// </summary>
    public class ConflictPathGenerator : IConflictPathGenerator
    {
        private const string ConflictSuffix = " (conflict{0})";

        private readonly IFileSystemFacade fileSystemFacade;

        public ConflictPathGenerator(IFileSystemFacade fileSystemFacade)
        {
            this.fileSystemFacade = fileSystemFacade;
        }

        public string GetConflictPath(string fullPath, bool isDirectory)
        {
            string directory = Path.GetDirectoryName(fullPath);
            string name = isDirectory ? Path.GetFileName(fullPath) : Path.GetFileNameWithoutExtension(fullPath);
            string extension = isDirectory ? string.Empty : Path.GetExtension(fullPath);

            for (int number = 1; ; number++)
            {
                string suffix = string.Format(ConflictSuffix, number == 1 ? string.Empty : " " + number);
                string conflictPath = Path.Combine(directory, name + suffix + extension);
                if (!this.fileSystemFacade.FileOrDirectoryExists(conflictPath))
                {
                    return conflictPath;
                }
            }
        }
    }
}
