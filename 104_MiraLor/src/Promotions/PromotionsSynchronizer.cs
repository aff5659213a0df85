/*
 * Downloads the latest promotions and makes them the stored set. Sync fetches the messages, then,
 * inside PromotionsXmlSerializer.Save, compares them with the stored ones, carries over
 * per-promotion view state and writes the downloaded list back. Stored promotions that are absent
 * from the download are dropped from the file and returned as obsolete in the PromoSyncResult.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using QuareFen.BrivoVia.Data.Promotions;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Data.Promotions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoUpdate.Promotions;

namespace MiraLor.Promotions
{
    /// <summary>
    /// Synchronizer that serves for handling downloading promotions from MS Connect, save downloaded promotions
    /// in local storage and removing obsolete promotions from local storage.
    /// </summary>
    public class PromotionsSynchronizer
    {
        /// <summary>
        /// Passed as the limit to PollMessagesMultiGroups.
        /// </summary>
        const int PromotionsLimit = 10;

        readonly IApplications applications;
        readonly ILogger logger;

        readonly PromotionsXmlSerializer promoSerializer;
        /// <summary>
        /// Message groups that are polled together in one request.
        /// </summary>
        readonly string[] promoGroups = { "promo", "engage" };

        public PromotionsSynchronizer(IApplications applications, PromotionsXmlSerializer xmlSerializer, ILogger logger)
        {
            this.applications = applications ?? throw new ArgumentNullException(nameof(applications));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            promoSerializer = xmlSerializer ?? throw new ArgumentNullException(nameof(xmlSerializer));
        }

        public async Task<PromoSyncResult> Sync(CancellationToken token)
        {
            var downloadedPromotions = await GetDownloadedPromotionsAsync(token);
            var obsoletePromotions = Enumerable.Empty<Promotion>();

            promoSerializer.Save(existingPromotions =>
            {
                // ToList evaluates the difference inside the callback, while the stored sequence
                // is in hand, rather than lazily after Save returns.
                obsoletePromotions = existingPromotions.Except(downloadedPromotions, new PromotionEqualityComparer()).ToList();

                // ToDictionary throws on duplicate Ids, and Save does not catch exceptions thrown
                // by this callback.
                var existingPromotionsDictionary = existingPromotions.ToDictionary(promo => promo.Id, promo => promo);

                PassExistingPromotionsProperties(downloadedPromotions, existingPromotionsDictionary);

                // The returned list becomes the whole file content and replaces the stored
                // promotions.
                return downloadedPromotions;
            });

            return new PromoSyncResult(downloadedPromotions, obsoletePromotions);
        }

        private async Task<List<Promotion>> GetDownloadedPromotionsAsync(CancellationToken token)
        {
            var downloadedPromotions = await applications.PollMessagesMultiGroups(promoGroups, PromotionsLimit, token);

            // A null poll result yields an empty list, which makes every stored promotion obsolete
            // on save.
            return downloadedPromotions != null ? 
                downloadedPromotions.Select(promo => PromotionDataToPromotionTransformer.Transform(promo)).ToList() : 
                new List<Promotion>();
        }

        /// <summary>
        /// Copies the presented flag and the view count from the stored promotion with the same Id,
        /// mutating the downloaded objects in place, so counts survive syncs; unknown Ids start
        /// unseen with zero views.
        /// </summary>
        private void PassExistingPromotionsProperties(IEnumerable<Promotion> downloadedPromotion, Dictionary<string, Promotion> existingPromotions)
        {
            foreach (var promotion in downloadedPromotion)
            {
                if (existingPromotions.TryGetValue(promotion.Id, out var existingPromotion))
                {
                    promotion.IsPresented = existingPromotion.IsPresented;
                    promotion.CountOfViews = existingPromotion.CountOfViews;
                }
                else
                {
                    promotion.IsPresented = false;
                    promotion.CountOfViews = 0;
                }
            }
        }
    }
}
