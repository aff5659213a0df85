/*
 * Applies the conditions of the base options filter to messages already in memory. The flag checks
 * read CombinedFlags on the entity rather than the raw stored columns.
 */
namespace OfficeSuite.Mail.Wpf.Core;

using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Wpf.Core;

using System.Collections.Generic;
using System.Linq;

internal class MailMessageQueryOptionsFilter : BaseQueryOptionsFilter<IMailMessageSummaryLight>
{
	protected override bool ItemIdsFilter( IMailMessageSummaryLight entity, QueryOptions options )
	{
		// Checks the entity's id against the ids that the options return, once for each entity
		// tested.
		return options.GetItemIds().Contains( entity.Id );
	}

	protected override bool SearchItemIdsFilter( IMailMessageSummaryLight entity, QueryOptions options )
	{
		return options.GetSearchItemIds().Contains( entity.Id );
	}

	protected override bool FolderIdsFilter( IMailMessageSummaryLight entity, HashSet<ulong> folderIds )
	{
		return folderIds.Contains( entity.FolderId );
	}

	protected override bool IsNotDeletedFilter( IMailMessageSummaryLight entity )
	{
		// Mirrors the SQL flag tests, using the flags the entity has already combined.
		return !entity.CombinedFlags.HasFlag( MailMessageFlags.Deleted );
	}

	protected override bool IsUnreadFilter( IMailMessageSummaryLight entity )
	{
		return !entity.CombinedFlags.HasFlag( MailMessageFlags.Seen );
	}

	protected override bool IsFlaggedFilter( IMailMessageSummaryLight entity )
	{
		return entity.CombinedFlags.HasFlag( MailMessageFlags.Flagged );
	}
}
