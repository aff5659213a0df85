/*
 * Gives derived loaders a helper that reads a DataContract-serialized object of the requested type
 * from a stream's XML text.
 */
using System.IO;
using System.Xaml;
using System.Xml;

namespace MiraLor.FileSystemInteractions.Loading
{
    public class OpenFilesLoaderBase
    {
        protected T Deserialize<T>(Stream stream)
        {
            // Reading always starts at the beginning of the stream, wherever it was left; a
            // non-seekable stream throws here.
            stream.Position = 0;

            var reader = XmlDictionaryReader.CreateTextReader(stream, new XmlDictionaryReaderQuotas());
            var serializer = new System.Runtime.Serialization.DataContractSerializer(typeof(T));

            return (T)serializer.ReadObject(reader, true);
        }
    }
}
