/*
 * ModifiedFlagsBits packs pending changes over OriginalFlags, with flags to set in the low 16 bits
 * and flags to clear in the high 16 bits. Setting a flag drops it from the clear half and clearing
 * drops it from the set half, so the last operation on a flag wins.
 */
using OfficeSuite.Mail.Common.Contracts;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Organizer.Common.Enums;
namespace OfficeSuite.Mail.Storage.Entities;

public static class MailItemFlagsHelper
{
	public static void ModifyFlags(IHasFlags item, MailMessageFlags flags, FlagOperation operation)
	{
		if (operation == FlagOperation.Set)
		{
			SetFlags(item, flags);
		}
		else
		{
			ClearFlags(item, flags);
		}
	}

	public static void SetFlags(IHasFlags item, MailMessageFlags flagsToSet)
    {
        uint value = (uint)item.ModifiedFlagsBits;
        value |= (uint)flagsToSet;
        value &= ~((uint)(flagsToSet) << 16);
        item.ModifiedFlagsBits = (int)value;
    }
        
    public static void ClearFlags(IHasFlags item, MailMessageFlags flagsToClear)
    {
        uint value = (uint)item.ModifiedFlagsBits;
        value |= (uint)(flagsToClear) << 16;
        value &= ~(uint)flagsToClear;
        item.ModifiedFlagsBits = (int)value;
    }

	public static MailMessageFlags CalculateCombinedFlags(IHasFlags item)
	{
		// Example: original 0x3, pending set 0x4 and pending clear 0x1 give (0x3 | 0x4) & ~0x1 =
		// 0x6. The >>> shift keeps the sign bit from filling the clear half.
		return (item.OriginalFlags | (MailMessageFlags)(item.ModifiedFlagsBits & 0xffff)) & ~(MailMessageFlags)(item.ModifiedFlagsBits >>> 16);
	}

	public static MailMessageFlags CalculateCombinedFlags(MailMessageFlags originalFlags, int modifiedFlagsBits)
	{
		return (originalFlags | (MailMessageFlags)(modifiedFlagsBits & 0xffff)) & ~(MailMessageFlags)(modifiedFlagsBits >>> 16);
	}
}
