/*
 * Serializable container holding CloudFileData records in one array, each written under the
 * CloudFileData element name.
 */
using System.Runtime.Serialization;

namespace MiraLor.Cloud.DataStorage.XmlSerialization{
    [DataContract(Name = "CloudFilesData", Namespace = "http://quarefen.com")]
    public class CloudFilesData {
        [DataMember(Name = "CloudFileData")]
        public CloudFileData[] Files { get; set; }
    }
}
