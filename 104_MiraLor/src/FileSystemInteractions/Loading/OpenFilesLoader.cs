/*
 * Reads the current open-file list from a DataContract XML stream through
 * OpenFilesLoaderBase.Deserialize.
 */
using MiraLor.FileSystemInteractions.XmlSerialization;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MiraLor.FileSystemInteractions.Loading
{
    public class OpenFilesLoader : OpenFilesLoaderBase, IOpenFilesLoader
    {
        private Stream _stream;

        public OpenFilesLoader(Stream stream)
        {
            _stream = stream;
        }

        public IEnumerable<OpenFile> Load()
        {
            // A null or empty stream, or a document without Files, yields an empty sequence rather
            // than null.
            if (_stream != null && _stream.Length != 0)
            {
                OpenFiles openFiles = Deserialize<OpenFiles>(_stream);
                if (openFiles.Files != null)
                {
                    return openFiles.Files;
                }
            }

            return Enumerable.Empty<OpenFile>();
        }
    }
}
