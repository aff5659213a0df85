/*
 * Decides whether a message should be shown as unseen. It is satisfied only when the destination
 * folder has the Inbox flag and a sync date is set; every other folder, or an Inbox with no sync
 * date, gives false.
 */
using OfficeSuite.Framework;
using OfficeSuite.Mail.Common.Enums;
using System;

namespace OfficeSuite.Mail.Core.Specifications
{
    public class ShouldShowAsUnseenMessageSpecification : CompositeSpecification<UnseenMessageContext>
    {
        public override bool IsSatisfiedBy(UnseenMessageContext candidate)
        {
            if(candidate.DestinationFolderAttributes.HasFlag(MailFolderAttributes.Inbox))
            {
                return candidate.SyncDate != null;
            }
            else return false;
        }
    }

    /// <summary>
    /// Input for the specification; only the Inbox flag of DestinationFolderAttributes and whether
    /// SyncDate is null are read.
    /// </summary>
    public struct UnseenMessageContext
    {
        public DateTime? SyncDate { get; set; }
        public MailFolderAttributes DestinationFolderAttributes { get; set; }
    }
}
