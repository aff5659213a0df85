/*
 * Keeps a persistent queue of mail operations in the account's storage context. Enqueue inserts a
 * record, and Peek returns the one with the lowest Id without removing it. Remove deletes a
 * record, so a caller must Remove a processed operation or Peek keeps returning it.
 */
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Data;
using System.Linq;

namespace OfficeSuite.Mail.Core
{
   internal class MailOperations : IMailOperations
   {
      private readonly IMailAccountDbContext storageContext;

      public MailOperations(IMailAccountDbContext storageContext)
      {
         this.storageContext = storageContext;
      }

      public void Remove(MailOperation mailOperation)
      {
         storageContext.MailOperations.Delete(mailOperation);
      }

      public void Enqueue(MailOperation mailOperation)
      {
         storageContext.MailOperations.Insert(mailOperation);
      }

      public MailOperation Peek()
      {
         // Loads every stored operation into memory before ordering by Id; an empty table yields
         // null.
         return storageContext.MailOperations.AsEnumerable().ToList().OrderBy(op => op.Id).FirstOrDefault();
      }
   }
}
