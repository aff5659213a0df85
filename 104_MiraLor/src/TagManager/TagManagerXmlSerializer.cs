/*
 * Loads and saves a configuration of type T as XML at a single file path that is fixed when the
 * object is built. Load turns every failure into a TagManagerLoadingException. Save creates the
 * target directory and then writes through a read-write stream, and its exceptions pass up
 * unwrapped.
 */
using MiraLor.Utils;
using MiraLor.Utils.XmlSerialization;
using OfficeSuite.TagManager;
using System;
using System.IO;

namespace MiraLor.TagManager
{
    public class TagManagerXmlSerializer<T> where T : ITagManagerConfiguration
    {
        private string _filePath;

        public TagManagerXmlSerializer(string filePath)
        {
            // Blank paths are rejected here, so Load and Save never receive an empty path.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentException($"{nameof(filePath)} can not be null or white space.");
            }

            _filePath = filePath;
        }

        public T Load()
        {
            // This check sits outside the try, so a missing file raises its own message instead of
            // being wrapped as a load failure.
            if (!File.Exists(_filePath))
            {
                throw new TagManagerLoadingException("File does not exist.");
            }

            try
            {
                using (Stream stream = StreamHelper.WaitForReadStream(_filePath, 50))
                {
                    StreamXmlSerializer<T> serializer = new StreamXmlSerializer<T>(stream);
                    return serializer.Deserialize();
                }
            }
            catch (Exception ex)
            {
                throw new TagManagerLoadingException("Tag manager configuration load failed.", ex);
            }
        }

        public void Save(T configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration), "Tag manager configuration can not be null.");
            }

            // CreateDirectory does nothing when the folder already exists, so a first save and
            // later saves both work.
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath));

            using (Stream stream = StreamHelper.WaitForReadWriteStream(_filePath, 50))
            {
                StreamXmlSerializer<T> serializer = new StreamXmlSerializer<T>(stream);

                serializer.Serialize(configuration);
            }
        }
    }
}
