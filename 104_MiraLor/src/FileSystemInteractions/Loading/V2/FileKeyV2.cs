/*
 * Abstract serialized file key. KnownType lets DataContractSerializer resolve the three derived
 * key types inside an OpenFileV2.FileKey member.
 */
using System.Runtime.Serialization;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace MiraLor.FileSystemInteractions.Loading.V2
{
    [DataContract(Name = "FileKey", Namespace = "http://quarefen.com")]
    [KnownType(typeof(LocalFileKeyV2))]
    [KnownType(typeof(CloudFileKeyV2))]
    [KnownType(typeof(NewFileKeyV2))]
    public abstract class FileKeyV2
    {
        public abstract FileKey ToNewVersionKey();
    }
}
