using System;

namespace OfficeSuite.Calendar.Meetings.Teams.Authentication
{
    /// <summary>
    /// GenericGuidGenerator.
    /// </summary>
    internal class GuidGenerator : IGuidGenerator
    {
        /// <summary>
        /// Gets the correlation identifier.
        /// </summary>
        /// <returns>
        /// A new generated guid.
        /// </returns>
        public Guid GenerateNewGuid() => Guid.NewGuid();
    }
}
