using System.Collections.Generic;

namespace MiraLor.LockedFeatures
{
    /// <summary>
    /// The base of each program's related-features list: the program maps a locked feature's id to the ids of the
    /// features that its premium prompt suggests beside it.
    /// </summary>
    public abstract class CommonRelatedFeatures : IRelatedFeatures
    {
        public abstract IEnumerable<string> GetRelatedFeatures(string featureId);
    }
}
