/*
 * Plain data row from contact email search, holding one email address with its own id, its owning
 * contact's id and name fields.
 */
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Contacts.Storage.Entities
{
    public class ContactEmailLight : IDbEntity
    {
        public int Id { get; set; }

        public int ContactId { get; set; }

        public string DisplayName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }
    }
}
