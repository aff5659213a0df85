/*
 * Flag set of server capabilities, one bit each; Level1 | Level2 | CalendarAccess is 1 + 2 + 16 =
 * 19. No member is 0, so an empty set prints as 0.
 */
namespace OfficeSuite.Protocols.Http.Dav;

using System;

[Flags]
public enum ServerOptions
{
    Level1 = 1 << 0,
    Level2 = 1 << 1,
    Level3 = 1 << 2,
    AccessControl = 1 << 3,
    CalendarAccess = 1 << 4,
    CalendarSchedule = 1 << 5,
    CalendarAutoSchedule = 1 << 6,
    CalendarAvailablity = 1 << 7,
    InboxAvailability = 1 << 8,
    CalendarProxy = 1 << 9,
    CalendarServerPrivateEvents = 1 << 10,
    CalendarServerPrivateComments = 1 << 11,
    CalendarServerPrincipalPropertySearch = 1 << 12,
    Addressbook = 1 << 13,
    ExtendedMkcol = 1 << 14,
}
