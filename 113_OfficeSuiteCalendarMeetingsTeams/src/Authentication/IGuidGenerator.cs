/*
 * Puts the creation of new GUIDs behind an interface that callers depend on.
 */
using System;

namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    internal interface IGuidGenerator
    {
        Guid GenerateNewGuid();
    }
}
