/*
 * Names the supported mail, calendar and contact protocols; None is the zero default value.
 */
namespace OfficeSuite.Mail.Common.Enums
{
    public enum ProtocolType
    {
        None,
        Pop3,
        Imap,
        Exchange,
        CalDav,
        CardDav
    }
}
