/*
 * Cloud file key that also records the process id it was created in, so the same file opened by
 * different processes yields distinct keys.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace MiraLor.FileSystemInteractions.XmlSerialization;

[DataContract(Namespace = "http://quarefen.com", Name = "MultiSessionCloudFileKey")]
internal class MultiSessionCloudFileKey : CloudFileKey
{
    [DataMember(Name = "SessionId")]
    private int sessionId;

	public MultiSessionCloudFileKey(CloudFileKey cloudKey) : base(cloudKey.Account, cloudKey.FileId.Account,
																	cloudKey.FileId.FileKey, cloudKey.Version)
	{
		// Set once at construction; a deserialized key keeps the id stored with it.
		sessionId = Process.GetCurrentProcess().Id;
	}

	public override bool Equals(object obj)
	{
		MultiSessionCloudFileKey other = obj as MultiSessionCloudFileKey;

		return other != null && base.Equals(obj) && sessionId == other.sessionId;
	}

	public override int GetHashCode()
	{
		return Utils.HashCode.Combine(base.GetHashCode(), sessionId);
	}
}
