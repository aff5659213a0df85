/*
 * Fills a CloudFilesManager from XML held in the stream given at construction. Deserialize comes
 * from OpenFilesLoaderBase and turns the stream into CloudFilesData. Each stored file is then
 * added under its own FileKey.
 */
using MiraLor.Cloud.DataStorage.XmlSerialization;
using MiraLor.FileSystemInteractions.Loading;
using System;
using System.IO;

namespace MiraLor.Cloud.DataStorage.Loading
{
    internal class CloudFilesLoader : OpenFilesLoaderBase, ICloudFilesLoader
    {
        private Stream _stream;

        internal CloudFilesLoader(Stream stream)
        {
            _stream = stream;
        }

        public void Load(CloudFilesManager cloudFiles)
        {
            // Checked before the stream is read, so a null manager fails even when the stream is
            // empty.
            if (cloudFiles == null)
            {
                throw new ArgumentNullException("cloudFiles");
            }

            // A null or zero-length stream counts as "nothing saved yet", and the manager is left
            // unchanged.
            if (_stream != null && _stream.Length != 0)
            {
                var cloudFilesData = Deserialize<CloudFilesData>(_stream);

                // A document without a Files element deserializes with Files null, so it adds
                // nothing.
                if (cloudFilesData.Files != null)
                {
                    foreach (var cloudFile in cloudFilesData.Files)
                    {
                        cloudFiles.Add(cloudFile.FileKey, cloudFile);
                    }
                }
            }
        }
    }
}
