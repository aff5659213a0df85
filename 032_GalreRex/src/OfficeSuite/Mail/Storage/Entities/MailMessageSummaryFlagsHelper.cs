/*
 * Tracks pending flag edits on a mail summary in one int: the low 16 bits hold flags to add and
 * the high 16 bits hold flags to remove, and each edit keeps a flag out of the opposite half.
 * ModifyFlags routes to SetFlags or ClearFlags, which rewrite ModifiedFlagsBits in place.
 * CalculateCombinedFlags applies those edits to OriginalFlags to get the effective value.
 */
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Enums;
using System;

namespace OfficeSuite.Mail.Storage.Entities
{
    public static class MailMessageSummaryFlagsHelper
    {
        public static void ModifyFlags(IMailMessageSummaryLight summary,
            MailMessageFlags flags, FlagOperation operation)
        {
            // Any operation other than Set clears the flags.
            if (operation == FlagOperation.Set)
            {
                SetFlags(summary, flags);
            }
            else
            {
                ClearFlags(summary, flags);
            }
        }

        public static void SetFlags(IMailMessageSummaryLight summary, MailMessageFlags flagsToSet)
        {
            var bits = (uint)summary.ModifiedFlagsBits;

            bits |= (uint)flagsToSet;
            // Removing the same flags from the removal half lets a later set override an earlier
            // clear; for example, bits 0x40000 with flag 0x4 set become 0x40004 and then 0x4.
            bits &= ~((uint)flagsToSet << 16);

            summary.ModifiedFlagsBits = (int)bits;
        }

        public static void ClearFlags(IMailMessageSummaryLight summary, MailMessageFlags flagsToClear)
        {
            var bits = (uint)summary.ModifiedFlagsBits;

            bits |= (uint)flagsToClear << 16;
            bits &= ~((uint)flagsToClear);

            summary.ModifiedFlagsBits = (int)bits;
        }

        public static MailMessageFlags CalculateCombinedFlags(IMailMessageSummaryLight summary)
        {
            var combinedFlags = (summary.OriginalFlags |
                (MailMessageFlags)(summary.ModifiedFlagsBits & UInt16.MaxValue)) &
                        (MailMessageFlags)~(int)((uint)summary.ModifiedFlagsBits >> 16);

            return combinedFlags;
        }

        public static MailMessageFlags CalculateCombinedFlags(MailMessageFlags originalFlags, int modifiedFlagsBits)
        {
            var combinedFlags = (originalFlags |
                        (MailMessageFlags)(modifiedFlagsBits & UInt16.MaxValue)) &
                                (MailMessageFlags)~(int)((uint)modifiedFlagsBits >> 16);

            return combinedFlags;
        }
    }
}
