using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using OfficeSuite.BrivoVia.Data;
using PDFCommon.Stamps;
using Xunit;

namespace OfficeSuite.Tests.PDF
{
    public class SignatureCloudStorageTests
    {
        // The signature sync lists the account's cloud signatures through the storage API's paged
        // listing (BrivoVia's StorageBinList in the program); here the test's store answers.
        private static CloudStorageComm.GetPageFromStorageDelegate Store(
            List<(string Prefix, string Cursor, int Limit)> requests, params (int Count, string Cursor)[] pages)
        {
            return (account, token, prefix, cursor, ct, limit) =>
            {
                var page = pages[requests.Count];
                requests.Add((prefix, cursor, limit));
                var blobs = Enumerable.Range(0, page.Count).Select(i => new Blob { Key = prefix + requests.Count + "_" + i }).ToList();
                return Task.FromResult(new BinPagedResult { Blobs = blobs, Cursor = page.Cursor });
            };
        }

        [Fact]
        public async Task ACountedListingAsksForPagesOfTwentyUnderTheSignaturePrefixAndTheLastOneShrinksToFit()
        {
            var requests = new List<(string Prefix, string Cursor, int Limit)>();

            var items = await CloudStorageComm.GetStorageItemsAsync(
                Store(requests, (20, "a"), (20, "b"), (5, "c")), "account", "token", 45);

            Assert.Equal(45, items.Count);
            Assert.Equal(new[] { 20, 20, 5 }, requests.Select(r => r.Limit));
            Assert.Equal(new[] { null, "a", "b" }, requests.Select(r => r.Cursor));
            Assert.All(requests, r => Assert.Equal("PDF_SIGNATURE_", r.Prefix));
        }

        [Fact]
        public async Task AnUncountedListingFollowsTheCursorUntilTheStoreSaysStopOrSendsAnEmptyPage()
        {
            var toStop = new List<(string Prefix, string Cursor, int Limit)>();
            var untilStop = await CloudStorageComm.GetStorageItemsAsync(
                Store(toStop, (20, "a"), (3, "STOP")), "account", "token");

            var toEmpty = new List<(string Prefix, string Cursor, int Limit)>();
            var untilEmpty = await CloudStorageComm.GetStorageItemsAsync(
                Store(toEmpty, (20, "a"), (0, "b")), "account", "token");

            Assert.Equal(23, untilStop.Count);
            Assert.Equal(2, toStop.Count);
            Assert.Equal(20, untilEmpty.Count);
            Assert.Equal(2, toEmpty.Count);
        }
    }
}
