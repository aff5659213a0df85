/*
 * Writes the manager's open files to one stream as indented XML through DataContractSerializer.
 * The stream is supplied at construction and reused on every Save call.
 */
using System;
using System.IO;
using System.Linq;

using System.Xml;
using System.Runtime.Serialization;

using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.FileSystemInteractions.Loading;

namespace MiraLor.FileSystemInteractions.Saving
{
    internal class OpenFilesSaver : IOpenFilesSaver
    {
        Stream _stream;

        internal OpenFilesSaver(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");

            _stream = stream;
        }

        public void Save(OpenFilesManager openFilesManager)
        {
            if (openFilesManager == null)
                throw new ArgumentNullException("openFilesManager");

            // Rewinding and truncating first makes each save replace the previous document instead
            // of appending to it, so the stream must support seeking and SetLength.
            _stream.Seek(0, SeekOrigin.Begin);
            _stream.SetLength(0);

            OpenFiles openFiles = new OpenFiles();
            openFiles.Files = openFilesManager.GetOpenFiles().ToArray();

            DataContractSerializer serializer = new DataContractSerializer(typeof(OpenFiles));
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true
            };

            // Create an XmlWriter to serialize the object.
            using (XmlWriter writer = XmlWriter.Create(_stream, settings))
            {
                // Disposing the writer at the end of the using block flushes the buffered XML into
                // the stream, and by default it leaves the stream itself open.
                serializer.WriteObject(writer, openFiles);
            }
        }
    }
}
