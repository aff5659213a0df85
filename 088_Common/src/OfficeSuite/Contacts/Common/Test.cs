/*
 * Declares an empty internal class with no members.
 */
namespace OfficeSuite.Contacts.Common
{
    class Test
    {
    }
}
