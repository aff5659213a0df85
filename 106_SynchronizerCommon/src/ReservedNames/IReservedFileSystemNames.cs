/*
 * Lists reserved file system names and checks a name, or a path with an optional root, against
 * them.
 */
namespace Synchronizer.Common.ReservedNames
{
    using System.Collections.Generic;

    public interface IReservedFileSystemNames
    {
        IEnumerable<string> Names { get; }

        bool IsReserved(string fileName);

        bool ContainsReservedName(string path);

        bool ContainsReservedName(string path, string rootPath);
    }
}
