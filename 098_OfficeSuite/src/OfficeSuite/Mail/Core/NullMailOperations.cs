/*
 * Empty IMailOperations: Enqueue and Remove do nothing and Peek always returns null, so consumers
 * see an empty queue.
 */
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core
{
   internal class NullMailOperations : IMailOperations
   {
      public void Enqueue(MailOperation mailOperation)
      { }

      public MailOperation Peek()
      {
         return null;
      }

      public void Remove(MailOperation mailOperation)
      { }
   }
}
