namespace OfficeSuite.Mail.Core;

using System.Collections.Generic;
using OfficeSuite.Mail.Common.Contracts;

/// <summary>
/// Represents a collection of a <see cref="IThreadable"/> messages, linked by a common root, grouped by at least one property of each of them.
/// For now, the properties we group by are the subject and a sequence of between-brackets-delimited string.
/// </summary>
public class MessageThread
{
    /// <summary>
    /// The id is chosen by the caller; the threader passes the last stored id plus one.
    /// </summary>
    public MessageThread(int id, string uid, string normalizedSubject)
    {
        Id = id;
        Uid = uid;
        NormalizedSubject = normalizedSubject;
    }

    /// <summary>
    /// Gets the id of the message thread. Message threads have incremental Ids during app lifespan, starting with 0.
    /// </summary>
    public int Id { get; }

    /// <summary>
    /// Gets the Uid of the thread root element it refers to. Thread root is the topmost parent (oldest ancestor),
    /// the head of the list of messages. Threads are distinguished among each other by the Uid of their thread roots.
    /// </summary>
    public string Uid { get; }

    /// <summary>
    /// The normalized subject associated with the root element of the thread. Used to filter broken threads.
    /// </summary>
    public string NormalizedSubject { get; }

    /// <summary>
    /// Gets the messages in the thread.
    /// </summary>
    public List<IThreadable> Messages { get; } = new List<IThreadable>();
}
