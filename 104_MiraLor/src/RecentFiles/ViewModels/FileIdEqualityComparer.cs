/*
 * Compares FileId objects by Account and Key alone, and hashes those same two members, so equal
 * ids always land in the same hash bucket.
 */
using System.Collections.Generic;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.RecentFiles.ViewModels
{
    internal class FileIdEqualityComparer : IEqualityComparer<FileId>
    {
        public bool Equals(FileId x, FileId y)
        {
            // Casting to object forces a reference null check, bypassing any == overload; a null
            // on either side gives false.
            return (object)x != null
                    && (object)y != null
                    && x.Account == y.Account
                    && x.Key == y.Key;
        }

        public int GetHashCode(FileId obj)
        {
            unchecked
            {
                // Start at 17, then multiply by 23 and add each member's hash; unchecked lets
                // overflow wrap.
                int hash = 17;
                hash = hash * 23 + obj.Account.GetHashCode();
                hash = hash * 23 + obj.Key.GetHashCode();
                return hash;
            }
        }
    }
}
