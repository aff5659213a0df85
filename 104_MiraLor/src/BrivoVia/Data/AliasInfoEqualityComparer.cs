/*
 * Compares AliasInfo items by alias text and status together, so hash-based collections treat
 * items with the same alias and status as one.
 */
using System.Collections.Generic;

namespace OfficeSuite.BrivoVia.Data
{
    public class AliasInfoEqualityComparer : IEqualityComparer<AliasInfo>
    {
        public bool Equals(AliasInfo aliasInfo, AliasInfo otherAliasInfo)
        {
            // Two nulls are equal, and one null against a non-null is not; a non-null item whose
            // Alias is null makes the Alias.Equals call throw.
            if (aliasInfo != null && otherAliasInfo != null)
            {
                if (aliasInfo.Alias.Equals(otherAliasInfo.Alias))
                {
                    return aliasInfo.Status.Equals(otherAliasInfo.Status);
                }
                return false;
            }
            if (aliasInfo == null && otherAliasInfo == null)
            {
                return true;
            }

            return false;
        }

        public int GetHashCode(AliasInfo obj)
        {
            // XORs the alias and status hashes, which matches Equals because both fields take part
            // in each.
            return obj.Alias.GetHashCode() ^ obj.Status.GetHashCode();
        }
    }
}
