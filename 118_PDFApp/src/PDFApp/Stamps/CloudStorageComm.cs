/*
 * Reads and writes signature entries in the cloud storage bin, where every entry key carries a
 * fixed prefix. GetStorageItemsAsync pages through the prefixed entries.
 * LoadAllSignaturesFromCloudAsync lists them with it, then fetches their full contents by key in
 * one request. UpdateSignature writes one entry under a prefixed key. All calls pass
 * CancellationToken.None, so none of them can be cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.BrivoVia;
using OfficeSuite.BrivoVia.Data;

namespace PDFApp.Stamps
{
    public class CloudStorageComm
    {
        public const string CloudSignatureKeyPrefix = "PDF_SIGNATURE_";

        /// <summary>
        /// Removes the prefix only when the key begins with it, and returns other keys unchanged.
        /// For example "PDF_SIGNATURE_abc" gives "abc", and "abc" stays "abc".
        /// </summary>
        public static string StripPrefixedCloudKey(string key)
        {
            string resultKey = key;
            if (resultKey.StartsWith(CloudSignatureKeyPrefix))
            {
                resultKey = key.Remove(0, CloudSignatureKeyPrefix.Length);
            }
            return resultKey;
        }

        /// <summary>
        /// Prepends the prefix without checking for it, so a key that already has it gets it twice.
        /// </summary>
        public static string IdToCloudKey(string id)
        {
            return id.Insert(0, CloudSignatureKeyPrefix);
        }

        /// <summary>
        /// Requests pages of at most 20 entries under the prefix until the service reports the end
        /// of the list or sends an empty page. A count of 0 means no cap, and a positive count caps
        /// the total: 45 gives pages of 20, 20 and 5, after which count reaches 0 and the loop
        /// stops. A null delegate yields an empty list.
        /// </summary>
        public static async Task<List<Blob>> GetStorageItemsAsync(GetPageFromStorageDelegate pageMethod, int count = 0)
        {
            var cloudItems = new List<Blob>();

            if (pageMethod != null)
            {
                string nextCursor = null;

                while(true)
                {
                    int limit = 20;
                    if (count > 0)
                    {
                        limit = Math.Min(limit, count);
                    }
                    BinPagedResult resultPage = await pageMethod(CloudSignatureKeyPrefix, nextCursor, CancellationToken.None, limit);

                    cloudItems.AddRange(resultPage.Blobs);

                    if (resultPage.EndOfList || (resultPage.Blobs.Count < 1))
                    {
                        break;
                    }

                    if (count > 0)
                    {
                        count -= resultPage.Blobs.Count;
                        if (count == 0)
                        {
                            break;
                        }
                    }
                    // Each page's cursor is sent with the next request, so paging resumes where
                    // the last page ended.
                    nextCursor = resultPage.Cursor;
                }
            }

            return cloudItems;
        }

        public async static Task<List<Blob>> LoadSignaturesFromCloudAsync(List<string> keysToLoad)
        {
            var cloudItems = new List<Blob>();
            // Skips the request when there is nothing to fetch; any failure in the fetch reaches
            // the caller, so an error is not mistaken for no signatures.
            if (keysToLoad.Count > 0)
            {
                List<Blob> loadedCloudItems = await BrivoVia.Instance.StorageBinGetKeys(keysToLoad, CancellationToken.None);
                cloudItems.AddRange(loadedCloudItems);
            }
            return cloudItems;
        }

        /// <summary>
        /// Takes the key without the prefix and adds the prefix here before writing.
        /// </summary>
        public static Task<BinUpdateResult> UpdateSignature(string key, string value, long? timestamp)
        {
            return BrivoVia.Instance.StorageBinPut(IdToCloudKey(key), value, timestamp, CancellationToken.None);
        }

        public static async Task<List<Blob>> LoadAllSignaturesFromCloudAsync()
        {
            List<Blob> cloudItems = await GetStorageItemsAsync(BrivoVia.Instance.StorageBinGetPage);

            List<string> keysToLoad = new List<string>();
            foreach (Blob item in cloudItems)
            {
                keysToLoad.Add(item.Key);
            }

            List<Blob> result = await LoadSignaturesFromCloudAsync(keysToLoad);

            return result;
        }

        public delegate Task<BinPagedResult> GetPageFromStorageDelegate(string prefix, string cursor, CancellationToken token, int limit);
    }
}
