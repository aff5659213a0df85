using System;
using System.IO;

namespace Synchronizer.FileSystem.Exceptions;

/// <summary>
/// The synchroniser's temporary folder, at Path, could not be prepared or cleaned.
/// </summary>
public class TempDirectoryIOException : IOException
{
    public TempDirectoryIOException(string path, Exception inner)
        : base($"Temp directory '{path}' cannot be used: {inner.Message}", inner)
    {
        Path = path;
    }

    public string Path { get; }
}
