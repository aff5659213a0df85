/*
 * A mutable value type pairing a name with a pointer-sized integer.
 */
using System;

namespace OfficeSuite.Calendar.Meetings.Teams.Utils
{
    public struct DynamicModule
    {
        public string Name;
        public nint Ptr;
    }
}
