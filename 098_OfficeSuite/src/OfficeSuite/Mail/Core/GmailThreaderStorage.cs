namespace OfficeSuite.Mail.Core;

using OfficeSuite.Mail.Common.Contracts;
using System.Collections.Generic;

/// <summary>
/// Uses X-GM-THRID property of an email message.
/// Groups messages by thread id received from gmail server.
/// </summary>
internal class GmailThreaderStorage : MailMessageThreaderStorageBase
{
    /// <summary>
    /// One thread per server thread uid; a second thread with the same uid makes AddThread throw.
    /// </summary>
    private Dictionary<string, MessageThread> threadUidToThreadMap = [];

    /// <summary>
    /// Returns the existing gmail thread for message, if any.
    /// </summary>
    public override HashSet<MessageThread> FindThreads(IThreadable message)
    {
        // Returns at most one thread, since the server already decides thread membership.
        var output = new HashSet<MessageThread>();
        if (threadUidToThreadMap.TryGetValue(message.ThreadUid, out var thread))
        {
            output.Add(thread);
        }
        return output;
    }

    protected override void OnThreadAdded(MessageThread thread)
    {
        base.OnThreadAdded(thread);
        threadUidToThreadMap.Add(thread.Uid, thread);
    }

    /// <summary>
    /// Merging does nothing: threads come from server-given uids and are never joined here.
    /// </summary>
    public override void MergeThreads(MessageThread threadToMergeInto, MessageThread threadToMerge) { }

    protected override void OnThreadRemoved(MessageThread thread)
    {
        base.OnThreadRemoved(thread);
        threadUidToThreadMap.Remove(thread.Uid);
    }
}
