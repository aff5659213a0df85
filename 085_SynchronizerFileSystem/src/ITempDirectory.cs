/*
 * Provides non-null temporary file paths and a call that cleans the temporary directory.
 */
using JetBrains.Annotations;

namespace Synchronizer.FileSystem
{
    public interface ITempDirectory
    {
        [NotNull]
        string PrepareTempFilePath();

        void CleanTempDirectory();
    }
}
