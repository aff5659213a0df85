/*
 * Exposes the five name parts that GenerateDisplayName joins in this order.
 */
namespace OfficeSuite.Contacts.Common
{
    public interface IPersonName
    {
        string Prefix { get; }

        string FirstName { get; }

        string MiddleName { get; }

        string LastName { get; }

        string Suffix { get; }
    }
}
