using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using AutoUpdate.Notifications;
using MiraLor.BrivoVia;
using MiraLor.Promotions;
using MiraLor.Settings;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Settings;
using QuareFen.Logging;
using PathConstants = MiraLor.PathConstants;

namespace AutoUpdate.Promotions
{
    /// <summary>
    /// The updater's promotions. Each hour it checks; once the download interval has passed since the last download,
    /// it syncs the user's promotions with the account service (kept in the promotions file with what was presented)
    /// and fetches their toast images. It then shows, as a toast (a tray balloon before Windows 10), the first stored
    /// promotion that the toast rules let through for this build, edition and plan, and marks it presented, so it is
    /// shown once.
    /// </summary>
    public class PromotionsManager
    {
        private const string TAG = nameof(PromotionsManager);
        private const string PromotionsFileName = "promotions.xml";
        private static readonly TimeSpan CheckInterval = TimeSpan.FromHours(1);
        private static readonly TimeSpan DownloadInterval = TimeSpan.FromHours(12);

        private readonly ISharedSettingsRepository sharedSettingsRepository;
        private readonly PromotionNotificationFactory notificationFactory;
        private readonly ToastPromotionVisibilityFilter visibilityFilter = new ToastPromotionVisibilityFilter();
        private readonly PromotionsXmlSerializer promotionsSerializer;
        private readonly PromotionsSynchronizer promotionsSynchronizer;
        private Timer checkTimer;
        private int checking;

        /// <summary>
        /// The suite's programs and the analytics are those the updater runs with; the promotions take no part of
        /// them.
        /// </summary>
        public PromotionsManager(string balloonIconPath, IEnumerable<string> productApps, ISharedSettingsRepository sharedSettingsRepository, IGA4Analytics ga4Analytics)
        {
            this.sharedSettingsRepository = sharedSettingsRepository;
            notificationFactory = new PromotionNotificationFactory(balloonIconPath);
            promotionsSerializer = new PromotionsXmlSerializer(PromotionsFileName, BrivoVia.Instance);
            promotionsSynchronizer = new PromotionsSynchronizer(BrivoVia.Instance.Api, promotionsSerializer, new MiraLor.Logging.Logger());
        }

        public void Start()
        {
            checkTimer = new Timer(_ => _ = CheckAsync(), null, TimeSpan.Zero, CheckInterval);
        }

        public void Stop()
        {
            checkTimer?.Dispose();
            checkTimer = null;
        }

        /// <summary>
        /// A check still running when the next one is due lets that one pass; a failure is logged and the next check
        /// tries again.
        /// </summary>
        private async Task CheckAsync()
        {
            if (Interlocked.Exchange(ref checking, 1) == 1)
            {
                return;
            }

            try
            {
                if (DateTime.UtcNow - sharedSettingsRepository.Read<IPromotionsSettings>().LastPromotionDownloadTime >= DownloadInterval)
                {
                    PromoSyncResult syncResult = await promotionsSynchronizer.Sync(CancellationToken.None);
                    sharedSettingsRepository.Write((IPromotionsSettings settings) => settings.LastPromotionDownloadTime = DateTime.UtcNow);
                    await UpdateToastImagesAsync(syncResult);
                }

                ShowFirstVisiblePromotion();
            }
            catch (Exception ex)
            {
                Log.WriteError(TAG, $"Promotions check failed: {ex}");
            }
            finally
            {
                Interlocked.Exchange(ref checking, 0);
            }
        }

        private void ShowFirstVisiblePromotion()
        {
            Version version = ApplicationUtils.GetCurrentApplicationVersion();
            var applicationMode = BrivoVia.Instance.ApplicationMode;
            Promotion promotion = promotionsSerializer.Read()
                .FirstOrDefault(p => visibilityFilter.Filter(p, version, applicationMode.OneOffEdition, applicationMode.IsPremium));

            if (promotion == null)
            {
                return;
            }

            Application.Current.Dispatcher.Invoke(() => notificationFactory.CreateNotification(promotion).Show());
            promotionsSerializer.Modify(promotions =>
            {
                foreach (Promotion presented in promotions.Where(p => p.Id == promotion.Id))
                {
                    presented.IsPresented = true;
                    presented.CountOfViews++;
                }
            });
        }

        /// <summary>
        /// Fetches the images of the downloaded promotions that have none yet and deletes those of the promotions the
        /// service no longer sends; an image that fails to download leaves its toast without one.
        /// </summary>
        private static async Task UpdateToastImagesAsync(PromoSyncResult syncResult)
        {
            Directory.CreateDirectory(PathConstants.ToastImageLocalDirectory);

            foreach (Promotion obsolete in syncResult.ObsoletePromotions)
            {
                File.Delete(Path.Combine(PathConstants.ToastImageLocalDirectory, obsolete.Id));
            }

            using var httpClient = new HttpClient();
            foreach (Promotion promotion in syncResult.DownloadedPromotions.Where(p => !string.IsNullOrEmpty(p.Payload?.ToastImageUrl)))
            {
                string imagePath = Path.Combine(PathConstants.ToastImageLocalDirectory, promotion.Id);
                if (File.Exists(imagePath))
                {
                    continue;
                }

                try
                {
                    File.WriteAllBytes(imagePath, await httpClient.GetByteArrayAsync(promotion.Payload.ToastImageUrl));
                }
                catch (Exception ex)
                {
                    Log.WriteError(TAG, $"Toast image of promotion {promotion.Id} not downloaded: {ex.Message}");
                }
            }
        }
    }
}
