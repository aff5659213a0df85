/*
 * One recipient's free/busy answer: the recipient and its calendar data text.
 */
namespace OfficeSuite.Protocols.Http.Dav.Communication.Post;

public class FreeBusyData
{
    public string Recipient { get; set; }
    public string Content { get; set; }
}
