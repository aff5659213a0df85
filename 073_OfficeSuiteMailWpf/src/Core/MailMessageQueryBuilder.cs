/*
 * Produces SQL WHERE fragments over the message table's columns for the base query builder.
 */
namespace OfficeSuite.Mail.Wpf.Core;

using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Core.Data;
using OfficeSuite.Organizer.Wpf.Core;

internal class MailMessageQueryBuilder : BaseQueryBuilder, IMailMessageQueryBuilder
{
	protected override string BuildWhereForItemIds( IEnumerable<ListItemId> itemIds )
	{
		// Only the numeric Id of each ListItemId is used; account is ignored. An empty set gives
		// "Id IN ()".
		return $"Id IN (" + string.Join( ",", itemIds.Select( x => x.Id ) ) + ")";
	}

	protected override string BuildWhereForSearchItemIds( IEnumerable<ListItemId> searchItemIds )
	{
		return $"Id IN (" + string.Join( ",", searchItemIds.Select( x => x.Id ) ) + ")";
	}

	protected override string BuildWhereForFolderIds( IEnumerable<ulong> folderIds )
	{
		return $"FolderId IN (" + string.Join( ",", folderIds ) + ")";
	}

	protected override string BuildWhereForIsNotDeleted()
	{
		// A flag counts as set when it is present in OriginalFlags or in the low bits of
		// ModifiedFlagsBits, and bits 16–30 clear it. With flag 8, OriginalFlags 8 and
		// ModifiedFlagsBits 0x80000 give (8|0)&~8 = 0, so the message counts as not deleted.
		return $"(((OriginalFlags & {(int)MailMessageFlags.Deleted}) | ((ModifiedFlagsBits) & {(int)MailMessageFlags.Deleted})) & ~((ModifiedFlagsBits & 0x7FFFFFFF) >> 16) = 0)";
	}

	protected override string BuildWhereForIsUnread()
	{
		// The same flag test with Seen; the result equals 0 when the message is unread.
		return $"(((OriginalFlags & {(int)MailMessageFlags.Seen}) | ((ModifiedFlagsBits) & {(int)MailMessageFlags.Seen})) & ~((ModifiedFlagsBits & 0x7FFFFFFF) >> 16) = 0)";
	}

	protected override string BuildWhereForIsFlagged()
	{
		// Flagged uses <> 0, the opposite test, because it selects messages that do have the flag.
		return $"(((OriginalFlags & {(int)MailMessageFlags.Flagged}) | ((ModifiedFlagsBits) & {(int)MailMessageFlags.Flagged})) & ~((ModifiedFlagsBits & 0x7FFFFFFF) >> 16) <> 0)";
	}
}
