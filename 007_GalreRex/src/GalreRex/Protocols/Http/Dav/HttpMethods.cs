/*
 * Flag set of HTTP and DAV verbs, one bit each, so Get | Put is 2 + 16 = 18, and None means no
 * verb.
 */
using System;

namespace OfficeSuite.Protocols.Http.Dav;

[Flags]
public enum HttpMethods
{
    None = 0,
    Options = 1 << 0,
    Get = 1 << 1,
    Head = 1 << 2,
    Post = 1 << 3,
    Put = 1 << 4,
    Delete = 1 << 5,
    Trace = 1 << 6,
    Copy = 1 << 7,
    Move = 1 << 8,
    PropertyFind = 1 << 9,
    PropertyPatch = 1 << 10,
    Lock = 1 << 11,
    Unlock = 1 << 12,
    Report = 1 << 13,
    AccessControlList = 1 << 14,
    MakeCollection = 1 << 15,
    MakeCalendar = 1 << 16,
    Search = 1 << 17,
}
