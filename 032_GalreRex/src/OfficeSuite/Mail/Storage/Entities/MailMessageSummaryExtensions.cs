using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.Storage.Entities;

public static class MailMessageSummaryExtensions
{
    public static void SetFlags(this MailMessageSummary mailMessage, MailMessageFlags flagsToSet)
    {
        MailItemFlagsHelper.SetFlags(mailMessage, flagsToSet);
    }

    public static void ClearFlags(this MailMessageSummary mailMessage, MailMessageFlags flagsToClear)
    {
        MailItemFlagsHelper.ClearFlags(mailMessage, flagsToClear);
    }

    public static void UpdateWithSetFlags(this MailMessageSummary mailMessage, MailMessageFlags setFlags)
    {
        // We set both but the ModifiedFlags are cleared of anything that has been "unset".
        mailMessage.OriginalFlags |= setFlags;
        // Set bits sit in the low 16 bits of ModifiedFlagsBits, so this drops any pending change
        // for the flags now set.
        mailMessage.ModifiedFlagsBits &= ~((int)setFlags);
    }

    public static void UpdateWithClearFlags(this MailMessageSummary mailMessage, MailMessageFlags clearFlags)
    {
        // We clear both but the ModifiedFlags are cleared of anything that has been "unset" 
        // (because it didn't match the OriginalFlags state).
        mailMessage.OriginalFlags &= ~clearFlags;
        // Clear bits sit 16 places higher, so the same flag values are shifted before masking off
        // pending clears.
        mailMessage.ModifiedFlagsBits &= ~((int)clearFlags << 16);
    }
}
