/*
 * Stores a user's purchase state for binary serialization: status, expiry, plan, storage limits,
 * feature maps and subscription lists. Field defaults keep the collections non-null, and the
 * deserialization hook restores empty Available and subscription collections when stored data
 * leaves them null. Equals compares the data fields by value: dictionaries as unordered sets of
 * pairs, arrays in order through dedicated comparers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using OfficeSuite.BrivoVia.Data;

namespace OfficeSuite.BrivoVia.Data
{
    [Serializable]
    [Obsolete("Old settings used for binary serialization/deserialization. Use PurchaseInfo2")]
    public class PurchaseInfo
    {
        public readonly Dictionary<string, string> Features = new Dictionary<string, string>();
        public Dictionary<string, string> Available = new Dictionary<string, string>();
        public PurchaseInfoStatus Status = PurchaseInfoStatus.no;
        public DateTime Expires = DateTime.MinValue;
        public string StorageTitle = string.Empty;
        public long StorageSize;
        public int StorageTier;
        public long BinPurgePeriod;
        public string PlanName = string.Empty;
        
        public ExpiringSubscription[] ExpiringSubscriptions = new ExpiringSubscription[0];
        public ExpiredSubscription[] ExpiredSubscriptions = new ExpiredSubscription[0];
        
        public long UploadFileSizeLimit;

        /// <summary>
        /// Only an active (yes) status can be expired, and Expires is compared with UtcNow, so it
        /// is treated as UTC. A MaxValue expiry never expires, and the MinValue default with status
        /// no is never reported as expired.
        /// </summary>
        public bool IsExpired()
        {
            return Status == PurchaseInfoStatus.yes && Expires < DateTime.UtcNow;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as PurchaseInfo);
        }

        /// <summary>
        /// The two-argument Equals calls resolve to object.Equals, so the value fields are compared
        /// by value after boxing. The subscription arrays must hold equal items in the same order.
        /// </summary>
        public bool Equals(PurchaseInfo other)
        {
            return other != null &&
                   Equals(Status, other.Status) &&
                   Equals(Expires, other.Expires) &&
                   Equals(PlanName, other.PlanName) &&
                   Equals(StorageSize, other.StorageSize) &&
                   Equals(StorageTitle, other.StorageTitle) &&
                   Equals(StorageTier, other.StorageTier) &&
                   Equals(BinPurgePeriod, other.BinPurgePeriod) &&
                   EqualDictionaries(Features, other.Features) &&
                   EqualDictionaries(Available, other.Available) &&
                   ExpiringSubscriptions.SequenceEqual(other.ExpiringSubscriptions, new ExpiringSubscriptionComparer()) &&
                   ExpiredSubscriptions.SequenceEqual(other.ExpiredSubscriptions, new ExpiredSubscriptionComparer()) &&
                   Equals(UploadFileSizeLimit, other.UploadFileSizeLimit);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// The formatter runs this after filling the fields from the stream.
        /// </summary>
        [OnDeserialized()]
        internal void OnDeserializedMethod(StreamingContext context)
        {
            if (Available == null)
            {
                Available = new Dictionary<string, string>();
            }
            
            if (ExpiringSubscriptions == null)
            {
                ExpiringSubscriptions = new ExpiringSubscription[0];
            }
            
            if (ExpiredSubscriptions == null)
            {
                ExpiredSubscriptions = new ExpiredSubscription[0];
            }
        }

        /// <summary>
        /// Two dictionaries match when they are the same instance, or when they have the same count
        /// and no key/value pair of d1 is missing from d2. For example, {a:1, b:2} matches {b:2,
        /// a:1}, but {a:1} does not match {a:2}.
        /// </summary>
        private static bool EqualDictionaries(Dictionary<string, string> d1, Dictionary<string, string> d2)
        {
            return d1 == d2 || d1.Count == d2.Count && !d1.Except(d2).Any();
        }
    }
}
