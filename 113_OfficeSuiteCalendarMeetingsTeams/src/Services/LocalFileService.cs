/*
 * Implements IFileService against the local disk, reporting whether an entry exists and reading a
 * file's full text.
 */
using System.IO;

namespace OfficeSuite.Calendar.Meetings.Teams.Services;

internal class LocalFileService : IFileService
{
    public bool DoesFileExist(FileSystemInfo info)
    {
        // A null entry reports false rather than throwing.
        if (info == null)
        {
            return false;
        }

        return info.Exists;
    }

    public string ReadFromFile(FileInfo fInfo)
    {
        string content;

        // The using blocks release the file handle even if reading throws.
        using (var stream = fInfo.OpenRead())
        {
            using (var reader = new StreamReader(stream))
            {
                content = reader.ReadToEnd();
            }
        }

        return content;
    }
}
