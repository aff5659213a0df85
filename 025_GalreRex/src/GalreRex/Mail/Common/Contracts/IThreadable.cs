/*
 * Exposes the uid, message ids, subjects and thread uid an item needs for threading.
 */
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Mail.Common.Contracts;

public interface IThreadable : IHasUid
{
	string MessageId { get; }
	string Subject { get; }
	string NormalizedSubject { get; }
	string[] RelatedMessageIds { get; }
	string ThreadUid { get; }
}
