/*
 * Produces a new component identifier string without taking any input.
 */
namespace OfficeSuite.Contacts.Core.Interfaces;

public interface IContactsComponentIdentifierService
{
    string GenerateComponentIdentifier();
}
