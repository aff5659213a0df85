/*
 * Immutable pair of storage size and limit; either may be null, and nothing checks that the size
 * stays within the limit.
 */
namespace OfficeSuite.Mail.Core
{
   public class Quota
   {
      public Quota(uint? storageSize, uint? storageLimit)
      {
         StorageSize = storageSize;
         StorageLimit = storageLimit;
      }

      public uint? StorageSize { get; }

      public uint? StorageLimit { get; }
   }
}
