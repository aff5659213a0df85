/*
 * Loads and returns the collection of OpenFile records.
 */
#nullable enable
using System.Collections.Generic;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace MiraLor.FileSystemInteractions.Loading
{
    public interface IOpenFilesLoader
    {
        IEnumerable<OpenFile> Load();
    }
}
