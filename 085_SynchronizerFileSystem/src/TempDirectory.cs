using System;
using System.IO;
using Synchronizer.FileSystem.Exceptions;

namespace Synchronizer.FileSystem
{
    /// <summary>
    /// Temporary files of a sync root, in its hidden cache folder, which the reserved names keep out of
    /// synchronisation.
    /// </summary>
    public class TempDirectory : ITempDirectory
    {
        private readonly IFileSystemFacade fileSystemFacade;
        private readonly string path;

        public TempDirectory(IFileSystemFacade fileSystemFacade, string rootPath)
        {
            this.fileSystemFacade = fileSystemFacade;
            this.path = Path.Combine(rootPath, SpecialNames.DriveCacheDirectory);
        }

        /// <summary>
        /// A new file name in the folder, which is created (hidden) when missing; the file itself is
        /// not created.
        /// </summary>
        public string PrepareTempFilePath()
        {
            try
            {
                if (!this.fileSystemFacade.DirectoryExists(this.path))
                {
                    this.fileSystemFacade.CreateDirectory(this.path);
                    this.fileSystemFacade.AppendFileAttributes(this.path, FileAttributes.Hidden);
                }
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                throw new TempDirectoryIOException(this.path, e);
            }

            return Path.Combine(this.path, Guid.NewGuid().ToString("N"));
        }

        public void CleanTempDirectory()
        {
            if (this.fileSystemFacade.DirectoryExists(this.path))
            {
                this.fileSystemFacade.CleanDirectory(this.path);
            }
        }
    }
}
