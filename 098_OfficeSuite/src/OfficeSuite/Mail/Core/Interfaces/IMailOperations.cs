/*
 * Store of pending mail operations with enqueue, peek at the next one, and removal of a given one.
 */
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core.Interfaces
{
    public interface IMailOperations
    {
        MailOperation Peek();
        void Remove(MailOperation mailOperation);
        void Enqueue(MailOperation mailOperation);
    }
}
