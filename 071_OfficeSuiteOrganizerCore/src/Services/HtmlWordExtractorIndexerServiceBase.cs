/*
 * Adds HTML-to-words extraction to an indexer, with a per-item retry budget for input the
 * extractor rejects. Failures are counted in a dictionary keyed by the item's id from GetId. Once
 * an item reaches the limit, extraction is skipped and an empty string is returned.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Services
{
    public abstract class HtmlWordExtractorIndexerServiceBase<TItem>
        : IndexerServiceBase<TItem>
    {
        private const int maxRetriesOnFaultyInput = 5;
        private readonly IHtmlWordExtractor htmlWordExtractor;
        /// <summary>
        /// Not locked; counts live as long as the service, and no entry is removed here.
        /// </summary>
        private readonly Dictionary<ulong, int> failedToExtractWordsItems = new Dictionary<ulong, int>();

        public HtmlWordExtractorIndexerServiceBase(IDispatcher dispatcher, ILogger logger,
            IHtmlWordExtractor htmlWordExtractor)
            : base(dispatcher, logger)
        {
            this.htmlWordExtractor = htmlWordExtractor;
        }

        protected async Task<string> ExtractWords(TItem item, string html, CancellationToken cancellationToken)
        {
            var wordsResult = string.Empty;
            var itemId = GetId(item);

            try
            {
                if (!failedToExtractWordsItems.ContainsKey(itemId) || failedToExtractWordsItems[itemId] < maxRetriesOnFaultyInput)
                {
                    wordsResult = await htmlWordExtractor
                        .ExtractWords(html, cancellationToken)
                        .ConfigureAwait(continueOnCapturedContext: false);
                }
            }
            catch (ArgumentException)
            {
                // Each ArgumentException is rethrown. The first failure records 1 without
                // reposting; later ones increment the count and repost the item via PostItem.
                // Example: failures 2 to 5 each repost, and once the count is 5 the next
                // ExtractWords call returns an empty string without calling the extractor.
                if (failedToExtractWordsItems.ContainsKey(itemId))
                {
                    failedToExtractWordsItems[itemId]++;
                    PostItem(item);
                }
                else
                {
                    failedToExtractWordsItems.Add(itemId, 1);
                }

                throw;
            }

            return wordsResult;
        }
    }
}
