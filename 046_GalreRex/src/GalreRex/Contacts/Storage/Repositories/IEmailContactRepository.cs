/*
 * Looks up EmailContact entries matching one email address.
 */
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Storage.Repositories
{
    public interface IEmailContactRepository
    {
        IEnumerable<EmailContact> GetByEmail(string email);
    }
}
