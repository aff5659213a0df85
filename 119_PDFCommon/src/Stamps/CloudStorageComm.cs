/*
 * Maps signature ids to storage keys by adding or removing a fixed prefix, and exchanges signature
 * blobs with a storage service. The service is reached through the singleton instance's API, using
 * that instance's user account and token. GetStorageItemsAsync instead pages through the prefixed
 * items with a caller-supplied page function. Keys for LoadSignaturesFromCloudAsync must already
 * carry the prefix, while UpdateSignature takes a bare id and adds the prefix itself.
 */
using MiraLor.Utils;
using OfficeSuite.BrivoVia.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace PDFCommon.Stamps
{
    public class CloudStorageComm
    {
        public delegate Task<BinPagedResult> GetPageFromStorageDelegate(
            string account, string token, string prefix, string cursor,
            CancellationToken ct, int limit);

        public const string CloudSignatureKeyPrefix = "PDF_SIGNATURE_";

        /// <summary>
        /// The prefix is removed only when the key starts with it, so "PDF_SIGNATURE_abc" gives
        /// "abc" and any other key comes back unchanged.
        /// </summary>
        public static string StripPrefixedCloudKey(string key)
        {
            var id = key;
            
            if(id.StartsWith(CloudSignatureKeyPrefix))
            {
                id = key.Remove(0, CloudSignatureKeyPrefix.Length);
            }

            return id;
        }

        /// <summary>
        /// The prefix is always prepended, so an id that already carries it ends up with two
        /// prefixes.
        /// </summary>
        public static string IdToCloudKey(string id)
        {
            return id.Insert(0, CloudSignatureKeyPrefix);
        }

        /// <summary>
        /// A count of zero or less fetches every page. A null page function gives an empty list
        /// without any request.
        /// </summary>
        public static async Task<List<Blob>> GetStorageItemsAsync(
            GetPageFromStorageDelegate pageMethod, string account, string token, int count = 0)
        {
            var result = new List<Blob>();

            if (null != pageMethod)
            {
                string cursor = null;
                do
                {
                    // Each request asks for at most 20 items, or fewer when the remaining count is
                    // smaller: a count of 45 asks for 20, 20 and then 5.
                    var limit = 20;
                    if (count > 0)
                        limit = Math.Min(limit, count);
                    var page = await pageMethod(account, token, prefix: CloudStorageComm.CloudSignatureKeyPrefix, cursor: cursor, new CancellationToken(), limit: limit);
                    result.AddRange(page.Blobs);

                    // Stopping on an empty page keeps the loop from asking again with an unchanged
                    // cursor forever.
                    if (page.EndOfList || page.Blobs.Count < 1)
                        break;

                    if (count > 0)
                    {
                        count -= page.Blobs.Count;

                        if (count == 0)
                            break;
                    }

                    cursor = page.Cursor;
                }
                while (true);
            }

            return result;
        }

        /// <summary>
        /// A null or empty key list and any exception from the service both give an empty list, so
        /// callers cannot tell failure from no results.
        /// </summary>
        public static async Task<List<Blob>> LoadSignaturesFromCloudAsync(List<string> keysToLoad)
        {
            var loadedBlobs = new List<Blob>();

            try
            {
                if (keysToLoad.Count > 0)
                {
                    var brivovia = MiraLor.BrivoVia.BrivoVia.Instance;
                    var signaturesBlobs = await brivovia.Api.StorageBinGetKeys(
                        brivovia.UserAccount, brivovia.UserToken,
                        keysToLoad, new CancellationToken());

                    loadedBlobs.AddRange(signaturesBlobs);
                }
            }
            catch (Exception) { }

            return loadedBlobs;
        }

        /// <summary>
        /// Callers pass the bare id; the key prefix is added here. The optional timestamp is passed
        /// through unchanged.
        /// </summary>
        public static Task<BinUpdateResult> UpdateSignature(
            string key,
           string value,
           long? timestamp = null)
        {
            var brivovia = MiraLor.BrivoVia.BrivoVia.Instance;
            return brivovia.Api.StorageBinPut(
                    brivovia.UserAccount,
                    brivovia.UserToken,
                    IdToCloudKey(key),
                    value,
                    timestamp,
                    new CancellationToken());
        }
    }
}
