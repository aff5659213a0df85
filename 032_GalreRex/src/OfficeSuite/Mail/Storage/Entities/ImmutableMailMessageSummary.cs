/*
 * Read-only message summary used for threading. The constructor interns every string and turns
 * nulls into empty strings, and two values are built lazily on first read. NormalizedSubject comes
 * from the supplied factory; RelatedMessageIds joins References with InReplyTo and MessageId,
 * skipping any id already listed.
 */
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Organizer.Common.Interfaces;
namespace OfficeSuite.Mail.Storage.Entities;

public class ImmutableMailMessageSummary : IThreadable, IHasUid
{
	private static readonly string[] emptyArray = [];
	private readonly Func<string, string> normalizedSubjectFactory;

	public ImmutableMailMessageSummary(ulong id, string subject, string messageId, string[]? references, string? inReplyTo, string? threadUid, Func<string, string> normalizedSubjectFactory)
	{
		Id = id;
		// Interning lets equal ids and subjects across many summaries share one instance; a null
		// subject, message id, thread uid or reply id becomes empty.
		Subject = subject != null ? string.Intern(subject) : string.Empty;
		MessageId = messageId != null ? string.Intern(messageId) : string.Empty;
		References = references ?? emptyArray;
		ThreadUid = threadUid != null ? string.Intern(threadUid) : string.Empty;
		for (int i = 0; i < References.Length; i++)
		{
			// Overwrites entries in the array that was passed in, because References is that same
			// array; the shared empty array has no entries to touch.
			References[i] = string.Intern(References[i]);
		}
		InReplyTo = inReplyTo != null ? string.Intern(inReplyTo) : string.Empty;
		this.normalizedSubjectFactory = normalizedSubjectFactory;
	}

	public ulong Id { get; }
	public string Subject { get; }
	public string NormalizedSubject
	{
		get
		{
			// Computed on first read and then cached; the factory receives the already interned
			// Subject.
			if (normalizedSubject == null)
			{
 				normalizedSubject = string.Intern(normalizedSubjectFactory.Invoke(Subject));
			}

			return normalizedSubject;
		}
	}
	public string MessageId { get; }
	public string[] References { get; }
	public string? InReplyTo { get; }
	public string? ThreadUid { get; }
	public string[] RelatedMessageIds
	{
		get
		{
			if (relatedMessageIds == null)
			{
				// Starts as References itself and is copied only when an id must be added, with
				// matching that ignores case. Example: References [a, b], InReplyTo B and
				// MessageId c give [a, b, c].
				relatedMessageIds = References;

				bool addInReplyTo = !string.IsNullOrEmpty(InReplyTo), addMessageId = !string.IsNullOrEmpty(MessageId);
				for(int i = 0; i < References.Length; i++)
				{
					if (References[i].Equals(InReplyTo, StringComparison.OrdinalIgnoreCase))
					{
						addInReplyTo = false;
					}

					if (References[i].Equals(MessageId, StringComparison.OrdinalIgnoreCase))
					{
						addMessageId = false;
					}

					if (!addInReplyTo && !addMessageId)
					{
						break;
					}
				}

				if (addInReplyTo || addMessageId)
				{
					int count = 0;
					if (addInReplyTo) count++;
					if (addMessageId) count++;
					int addedCount = 0;
					relatedMessageIds = new string[References.Length + count];
					References.CopyTo(relatedMessageIds, 0);

					if (addInReplyTo)
					{
						relatedMessageIds[References.Length + addedCount] = string.Intern(InReplyTo!);
						addedCount++;
					}

					if (addMessageId)
					{
						relatedMessageIds[References.Length + addedCount] = string.Intern(MessageId);
					}
				}
			}

			return relatedMessageIds;
		}
	}

	public string? normalizedSubject;
	private string[]? relatedMessageIds;
}
