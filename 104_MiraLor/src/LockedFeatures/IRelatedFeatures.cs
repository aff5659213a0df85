/*
 * Lists the ids of features related to a given feature id.
 */
using System.Collections.Generic;

namespace MiraLor.LockedFeatures
{
    public interface IRelatedFeatures
    {
        IEnumerable<string> GetRelatedFeatures(string featureId);
    }
}
