using System.Diagnostics;
using System.Runtime.Serialization;
using MiraLor.Cloud;

namespace MiraLor.FileSystemInteractions.XmlSerialization;

/// <summary>
/// Handles file identification in multi-session environment.
/// Guarantees that it is being handled as a different file if
/// it's the case an share link is opened in a new app session.
/// </summary>
[DataContract(Name = XmlConstants.MultiSessionLocalFileKeyType, Namespace = FileCacheXmlHandler.XmlNameSpace)]
public class MultiSessionLocalFileKey : LocalFileKey
{
    [DataMember(Name = XmlConstants.SessionId)]
    private int sessionId;

    /// <summary>
    /// Uses the current process id as the session, so the same path opened by another process
    /// yields a different key.
    /// </summary>
    public MultiSessionLocalFileKey(string filePath)
        : this(filePath, Process.GetCurrentProcess().Id)
    {
    }
    
    public MultiSessionLocalFileKey(string filePath, int sessionId)
        : base(filePath)
    {
        this.sessionId = sessionId;
    }

    /// <summary>
    /// Equal only to another MultiSessionLocalFileKey with the same base key and the same session
    /// id; a plain LocalFileKey never matches.
    /// </summary>
    public override bool Equals(object obj)
    {
        return obj is MultiSessionLocalFileKey multiSession
               && base.Equals(obj)
               && sessionId == multiSession.sessionId;
    }

    /// <summary>
    /// Mixes in the session id so keys that are equal by base but from different sessions usually
    /// hash apart.
    /// </summary>
    public override int GetHashCode()
    {
        return Utils.HashCode.Combine(base.GetHashCode(), sessionId);
    }
}
