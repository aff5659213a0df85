/*
 * Writes every file in a CloudFilesManager back to the stream as indented DataContract XML. It
 * replaces the stream's previous contents. It writes the shape that CloudFilesLoader reads.
 */
using MiraLor.Cloud.DataStorage.XmlSerialization;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml;

namespace MiraLor.Cloud.DataStorage.Saving
{
    internal class CloudFilesSaver
    {
        private Stream _stream;

        internal CloudFilesSaver(Stream stream)
        {
            _stream = stream;
        }

        internal void Save(CloudFilesManager cloudFiles)
        {
            if (cloudFiles == null)
            {
                throw new ArgumentNullException("cloudFiles");
            }

            // Rewinding and then truncating to zero means a shorter new document leaves no tail of
            // the older, longer one behind.
            _stream.Seek(0, SeekOrigin.Begin);
            _stream.SetLength(0);

            var cloudFilesData = new CloudFilesData();
            // GetCloudFiles is materialized into an array because the data contract stores Files
            // as an array.
            cloudFilesData.Files = cloudFiles.GetCloudFiles().ToArray();

            var ds = new DataContractSerializer(typeof(CloudFilesData));
            var xmlSettings = new XmlWriterSettings
            {
                Indent = true,
            };

            using XmlWriter xmlWriter = XmlWriter.Create(_stream, xmlSettings);
            // The writer is disposed when the method returns, which flushes the XML into the
            // stream. With default settings CloseOutput is false, so the stream itself stays open
            // for the caller.
            ds.WriteObject(xmlWriter, cloudFilesData);
        }
    }
}
