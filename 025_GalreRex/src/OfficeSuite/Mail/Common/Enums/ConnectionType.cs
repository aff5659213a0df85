/*
 * Tells inbound from outbound connections; values start at 1, so the default 0 matches neither.
 */
namespace OfficeSuite.Mail.Common.Enums
{
    public enum ConnectionType
    {
        Inbound = 1,

        Outbound = 2,
    }
}
