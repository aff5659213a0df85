/*
 * Converts a stored account entity into the shared Account type, casting its Id to int and passing
 * its Guid through unchanged.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage.Entities;
using Account = OfficeSuite.Organizer.Common.Data.Account;


public static class AccountEntityExtensions
{
   #region Public Methods

   public static Account ToAccount(this AccountEntity accountEntity)
   {
      return new Account((int)accountEntity.Id, accountEntity.Guid);
   }

   #endregion Public Methods
}
