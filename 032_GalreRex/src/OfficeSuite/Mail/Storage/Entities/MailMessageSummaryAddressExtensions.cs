/*
 * Picks a display string for a summary address, preferring the name and falling back to the
 * address when the name is null or empty.
 */
namespace OfficeSuite.Mail.Storage.Entities;

public static class MailMessageSummaryAddressExtensions
{
    public static string ToNameOrAddressString(this MailMessageSummaryAddress summaryAddress)
    {
        if (string.IsNullOrEmpty(summaryAddress.Name))
        {
            return summaryAddress.Address;
        }
        return summaryAddress.Name;
    }
}
