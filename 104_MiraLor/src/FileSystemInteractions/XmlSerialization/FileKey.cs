/*
 * Abstract base of open-file keys; the KnownType list lets the data contract serializer restore
 * each subtype.
 */
using System.Runtime.Serialization;

namespace MiraLor.FileSystemInteractions.XmlSerialization;

[DataContract(Namespace = "http://quarefen.com", Name = "FileKey")]
[KnownType(typeof(LocalFileKey))]
[KnownType(typeof(CloudFileKey))]
[KnownType(typeof(NewFileKey))]
[KnownType(typeof(SharedLinkKey))]
[KnownType(typeof(MultiSessionCloudFileKey))]
[KnownType(typeof(MultiSessionLocalFileKey))]
[KnownType(typeof(MultiSessionSharedLinkKey))]
public abstract class FileKey
{
    /// <summary>
    /// Default for keys with no cloud identity, such as NewFileKey.
    /// </summary>
    public virtual bool EqualsBy(Cloud.FileId fileId)
	{
		return false;
	}
}
