/*
 * Builds a full Uri from a relative resource path string.
 */
using System;

namespace OfficeSuite.Contacts.Core.Interfaces;

public interface IContactsAddressService
{
    Uri BuildResourceUri(string resourceRelativeUri);
}
