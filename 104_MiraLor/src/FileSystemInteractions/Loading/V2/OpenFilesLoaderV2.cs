/*
 * Reads the open-file list from DataContract XML into OpenFileV2 records and converts each into
 * the current OpenFile.
 */
using MiraLor.FileSystemInteractions.XmlSerialization;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace MiraLor.FileSystemInteractions.Loading.V2
{
    public class OpenFilesLoaderV2 : OpenFilesLoaderBase, IOpenFilesLoader
    {
        private Stream _stream;

        public OpenFilesLoaderV2(Stream stream)
        {
            _stream = stream;
        }

        public IEnumerable<OpenFile> Load()
        {
            if (_stream != null && _stream.Length != 0)
            {
                OpenFilesV2 openFilesV2 = Deserialize<OpenFilesV2>(_stream);

                if (openFilesV2.Files != null)
                {
                    // ToList converts every record once, at load time. A record whose FileKey is
                    // missing throws during this step.
                    return openFilesV2.Files.Select(openFile => openFile.ToNewVersion()).ToList();
                }
            }

            // A null or empty stream, or a document without Files, gives an empty sequence.
            return Enumerable.Empty<OpenFile>();
        }
    }
}
