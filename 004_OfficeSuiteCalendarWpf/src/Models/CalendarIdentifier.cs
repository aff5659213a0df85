/*
 * Names a calendar folder by account id plus folder id, both passed to the constructor.
 */
namespace OfficeSuite.Calendar.Wpf.Models;

public class CalendarIdentifier
{
    public CalendarIdentifier(int accountId, ulong folderId)
    {
        this.AccountId = accountId;
        this.FolderId = folderId;
    }

    public int AccountId { get; set; }

    public ulong FolderId { get; set; }
}
