using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace MiraLor.Utils.XmlSerialization
{
    /// <summary>
    /// One object as XML (its data contract) in an open stream, which holds that object alone: an empty stream (a file
    /// just created) holds none, and writing replaces whatever the stream held.
    /// </summary>
    public class StreamXmlSerializer<T>
    {
        private readonly Stream stream;
        private readonly DataContractSerializer serializer = new DataContractSerializer(typeof(T));

        public StreamXmlSerializer(Stream stream)
        {
            this.stream = stream;
        }

        public T Deserialize()
        {
            if (stream.CanSeek)
            {
                if (stream.Length == 0)
                {
                    return default;
                }

                stream.Position = 0;
            }

            return (T)serializer.ReadObject(stream);
        }

        public void Serialize(T value)
        {
            stream.Position = 0;
            stream.SetLength(0);

            using (XmlWriter writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CloseOutput = false }))
            {
                serializer.WriteObject(writer, value);
            }

            stream.Flush();
        }
    }
}
