using System;

namespace OfficeSuite.Calendar.Core.ServiceInterfaces
{
    /// <summary>
    ///     Provides a method to build an address for a specific event folder.
    /// </summary>
    public interface IEventAddressService
    {
        /// <summary>
        ///     Build a complete URI from a relative event URI.
        /// </summary>
        /// <param name="eventRelativeUri">
        ///     The relative event URI stored within the database, related to the calendar address.
        /// </param>
        Uri BuildEventUri(string eventRelativeUri);
    }
}
