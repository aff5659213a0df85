/*
 * Extends a shared-link key with the current process id, so the same link opened in another
 * running process is a different key. The id is serialized alongside it.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace MiraLor.FileSystemInteractions.XmlSerialization;

[DataContract(Name = XmlConstants.MultiSessionSharedLinkKeyType, Namespace = FileCacheXmlHandler.XmlNameSpace)]
internal class MultiSessionSharedLinkKey : SharedLinkKey
{
    [DataMember(Name = XmlConstants.SessionId)]
    private int sessionId;

    /// <summary>
    /// Copies the account, file key, owner name and access of the given key.
    /// </summary>
    public MultiSessionSharedLinkKey(SharedLinkKey linkKey)
        : base(linkKey.FileId.Account, linkKey.FileId.FileKey, linkKey.OwnerName, linkKey.Access)
    {
        this.sessionId = Process.GetCurrentProcess().Id;
    }

    /// <summary>
    /// Keys match only when both are this type, the base keys are equal and the process ids agree.
    /// </summary>
    public override bool Equals(object obj)
    {
        return obj is MultiSessionSharedLinkKey multiSession
               && base.Equals(obj)
               && sessionId == multiSession.sessionId;
    }

    public override int GetHashCode()
    {
        return Utils.HashCode.Combine(base.GetHashCode(), sessionId);
    }
}
