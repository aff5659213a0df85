/*
 * Connection kinds numbered from 1, so the default value 0 names no member.
 */
namespace OfficeSuite.Organizer.Common.Enums
{
    public enum ConnectionType
    {
        Inbound = 1,
        Outbound = 2,
        Imap = 3,
        Test = 4,
        Shared = 5
    }
}
