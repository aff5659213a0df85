/*
 * Loads advertisements while the app is in free mode and rotates which one is shown. Nothing
 * happens until OnWindowLoaded waits 5 seconds, reads the ads config and sets firstInit. After
 * that, mode changes, service-init completion and config changes are posted to the dispatcher, and
 * each of them ends up in RequestAdvertisements. That method cancels any load already running
 * through the shared CancellationTokenSource, loads every image in parallel, replaces the list,
 * picks a random first ad and arms a one-shot timer. The timer handler advances to the next ad and
 * re-arms the timer. OpenAdLinkCommand records a click and opens a built URL.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using QuareFen.Core.Contracts.Interfaces;
using Prism.Commands;
using Prism.Mvvm;
using MiraLor.BrivoVia;
using System.Linq;
using Timer = System.Timers.Timer;
using MiraLor.Cloud;
using QuareFen.Windows;
using System.IO.Abstractions;
using MiraLor.DialogServices;
using MiraLor.TagManager.Providers;
using MiraLor.OfficeSuiteUrl;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;

namespace MiraLor.ViewModels
{
    public class AdvertisementsViewModel : BindableBase, IDisposable
    {
        private readonly IAdsConfigProvider adsConfigProvider;
        private readonly QuareFen.Core.Contracts.Interfaces.IDispatcher dispatcher;
        private readonly IBrivoViaService brivoViaService;
        private readonly QuareFen.Core.Contracts.Interfaces.ILogger logger;
        private readonly ProcessStarterEx<IOfficeSuiteUrlBuilder> processStarter;
        private readonly IGA4Analytics ga4Analytics;
        private readonly IMessageBoxDialogService dialogService;
        private readonly Random random;

        /// <summary>
        /// Replaced wholesale on each successful load. The rotation logic indexes into this list.
        /// </summary>
        private List<AdvertisementViewModel> ads;
        /// <summary>
        /// A System.Timers.Timer raises Elapsed off the UI thread, which is why TimerElapsed hands
        /// its work to the dispatcher.
        /// </summary>
        private Timer rotationTimer;
        /// <summary>
        /// Until OnWindowLoaded sets this field, CanProcess returns false and every event handler
        /// ignores its event.
        /// </summary>
        private bool windowLoaded;
        /// <summary>
        /// Swapped for a new source on every CancelUnderwayOperation, so only the token of the
        /// newest request remains uncancelled.
        /// </summary>
        private CancellationTokenSource cts;
        private AdvertisementViewModel activeAd;
        private AdsConfig adsConfig;
        /// <summary>
        /// firstInit, wasFree and configChanged are one-shot triggers. RequestAdvertisements loads
        /// only when at least one of them is set, and it clears all three before loading.
        /// </summary>
        private bool firstInit = false;
        private bool disposed;
        private bool wasFree;
        private bool configChanged;

        internal AdvertisementsViewModel(IAdsConfigProvider adsConfigProvider, QuareFen.Core.Contracts.Interfaces.IDispatcher dispatcher, IBrivoViaService brivoViaService, IMessageBoxDialogService dialogService, ProcessStarterEx<IOfficeSuiteUrlBuilder> processStarter, IGA4Analytics ga4Analytics, ILogger logger)
        {
            this.adsConfigProvider = adsConfigProvider;
            this.dispatcher = dispatcher;
            this.brivoViaService = brivoViaService;
            this.logger = logger;
            this.processStarter = processStarter;
            this.ga4Analytics = ga4Analytics;
            this.dialogService = dialogService;

            cts = new CancellationTokenSource();

            ads = new List<AdvertisementViewModel>();
            rotationTimer = new Timer();
            rotationTimer.Elapsed += TimerElapsed;
            // With AutoReset off, the timer fires once per Start. StartAdsRotation re-arms it
            // after each switch, reading the interval from the current config each time.
            rotationTimer.AutoReset = false;
            random = new Random(Guid.NewGuid().GetHashCode());
            OpenAdLinkCommand = new DelegateCommand<AdvertisementViewModel>(OpenAdLink);

            // These three subscriptions are undone in Dispose(bool). An event source keeps a
            // reference to its handler, so without the unsubscription the services would hold on
            // to this instance.
            this.brivoViaService.ApplicationMode.ModeChanged += ApplicationModeChanged;
            this.brivoViaService.InitFinished += BrivoViaServiceInitFinished;
            this.adsConfigProvider.Changed += AdsConfigProviderChanged;
        }

        public AdvertisementViewModel ActiveAd
        {
            get => activeAd;
            // SetProperty raises PropertyChanged only when the new value differs from the stored
            // one.
            private set { SetProperty(ref activeAd, value); }
        }
        public ICommand OpenAdLinkCommand { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal async Task OnWindowLoaded()
        {
            // Disposal can happen during this delay, so the flag is checked before any state is
            // set.
            await Task.Delay(5000);
            if (disposed)
            {
                return;
            }

            windowLoaded = true;

            adsConfig = adsConfigProvider.GetAdsConfig();
            // Setting firstInit makes the first RequestAdvertisements call pass its change check,
            // even though no event has set wasFree or configChanged.
            firstInit = true;

            await RequestAdvertisements();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                rotationTimer.Dispose();
                brivoViaService.ApplicationMode.ModeChanged -= ApplicationModeChanged;
                brivoViaService.InitFinished -= BrivoViaServiceInitFinished;
                adsConfigProvider.Changed -= AdsConfigProviderChanged;
            }

            // Pending dispatcher callbacks and the load awaiting inside RequestAdvertisements
            // check this flag and stop once it is set.
            disposed = true;
        }

        private void ApplicationModeChanged(object sender, AppMode.ApplicationModeChangedEventArgs e)
        {
            _ = dispatcher.InvokeAsync(async () =>
            {
                if (CanProcess())
                {
                    // Only a flip of the premium flag matters. A change between two modes with the
                    // same premium state does nothing.
                    if (e.OldMode.IsPremium != e.NewMode.IsPremium)
                    {
                        if (e.NewMode.IsPremium)
                        {
                            logger.LogDebug("User is premium, cancel ads");
                            // The load is cancelled before the ads are cleared. A load already in
                            // flight checks its token after its images arrive, so it cannot refill
                            // the list.
                            CancelUnderwayOperation();
                            CleanAds();
                        }
                        else
                        {
                            // Sets wasFree so that RequestAdvertisements passes its change check
                            // on the way back to free mode.
                            wasFree = true;
                            await RequestAdvertisements();
                        }
                    }
                }
            });
        }

        private void CleanAds()
        {
            ActiveAd = null;
            ads.Clear();
            rotationTimer.Stop();
        }

        private void BrivoViaServiceInitFinished(object sender, EventArgs e)
        {
            _ = dispatcher.InvokeAsync(async () =>
            {
                if (CanProcess())
                {
                    await RequestAdvertisements();
                }
            });
        }

        private void AdsConfigProviderChanged(object sender, EventArgs e)
        {
            _ = dispatcher.InvokeAsync(async () =>
            {
                if (CanProcess())
                {
                    AdsConfig newConfig = adsConfigProvider.GetAdsConfig();
                    // An equal config sets configChanged to false. In that case
                    // RequestAdvertisements returns without reloading unless another trigger flag
                    // is set.
                    configChanged = !AdsConfig.Equals(adsConfig, newConfig);
                    adsConfig = newConfig;
                    await RequestAdvertisements();
                }
            });
        }

        private CancellationToken CancelUnderwayOperation()
        {
            cts.Cancel();
            cts = new CancellationTokenSource();
            return cts.Token;
        }

        private async Task RequestAdvertisements()
        {
            logger.LogDebug("Request Advertisements called!");
            // Cancelling happens before the guards below, so even a call that returns early stops
            // a load that is already running.
            var ct = CancelUnderwayOperation();
            // Nothing loads without a config, an initialized service and free mode.
            if (adsConfig == null || !brivoViaService.IsInitialized || !brivoViaService.ApplicationMode.IsFree)
            {
                return;
            }

            // For example, a config event that carries an equal config after the first load finds
            // all three flags false and returns here.
            if (!(wasFree || configChanged || firstInit))
            {
                return;
            }
            // The flags are cleared before loading. If the load then fails, another trigger is
            // needed before anything is retried.
            wasFree = false;
            configChanged = false;
            firstInit = false;

            if (adsConfig.Enabled)
            {
                try
                {
                    // ToList runs the lazy Select once, so every image load starts now and in
                    // parallel. Enumerating a bare Select twice would start each load twice.
                    var viewModels = adsConfig.Ads.Select(ad => LoadAdsViewModels(ad, ct)).ToList();
                    // If any image load throws, WhenAll rethrows into the catch blocks below and
                    // the previous ads stay as they were. ConfigureAwait(true) resumes on the
                    // captured context.
                    await Task.WhenAll(viewModels).ConfigureAwait(true);
                    // A newer request or a disposal during the await makes these results stale, so
                    // they are dropped.
                    if (disposed || ct.IsCancellationRequested)
                    {
                        return;
                    }

                    CleanAds();
                    foreach (var viewModelTask in viewModels)
                    {
                        // The tasks have already completed, so each await only reads its result,
                        // and the list keeps the order of the config.
                        ads.Add(await viewModelTask);
                    }

                    ActiveAd = GetFirstAdToShowOrDefault();

                    // TrackAdShown ignores a null ad, which is what an empty ads list produces
                    // here.
                    TrackAdShown(ActiveAd);
                    StartAdsRotation();
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    logger.LogWarn($"Failed to load ads!", ex);
                }
            }
            else
            {
                CleanAds();
            }
        }

        private void StartAdsRotation()
        {
            // A single ad never rotates. The interval is at least one minute: a configured 0 or -5
            // becomes 1, which is 60000 ms.
            if (ads.Count > 1)
            {
                int minutes = Math.Max(adsConfig.RotateIntervalInMinutes, 1);
                rotationTimer.Interval = TimeSpan.FromMinutes(minutes).TotalMilliseconds;
                rotationTimer.Start();
            }
        }

        private async Task<AdvertisementViewModel> LoadAdsViewModels(Advertisement advertisement, 
            CancellationToken cancellationToken)
        {
            // The token is passed to the image loader so that cancellation can stop the load. The
            // resulting OperationCanceledException is silently caught in RequestAdvertisements.
            var image = await UriImageLoader.LoadImageAsync(advertisement.ImageUrl, cancellationToken);
            return new AdvertisementViewModel(image, advertisement.OpenLink);
        }

        private void TimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _ = dispatcher.InvokeAsync(() =>
            {
                if (!disposed)
                {
                    try
                    {
                        if (ActiveAd != null && ads.Count > 1)
                        {
                            int currentAdIndex = ads.IndexOf(ActiveAd);
                            // The index wraps to the start of the list. With 3 ads and the current
                            // index at 2, (2+1)%3 gives 0. An ad no longer in the list gives
                            // IndexOf -1, which also yields 0.
                            int nextAdIndex = (currentAdIndex + 1) % ads.Count;
                            ActiveAd = ads[nextAdIndex];

                            TrackAdShown(ActiveAd);
                            // The timer is one-shot, so it is re-armed after each switch.
                            StartAdsRotation();
                        }
                    }
                    catch (Exception ex)
                    {
                        logger.LogError($"ad rotation failed", ex);
                    }
                }
            });
        }

        /// <summary>
        /// This is async void because it serves as a command handler. Every exception is caught
        /// here, logged, and reported through a generic error dialog.
        /// </summary>
        private async void OpenAdLink(AdvertisementViewModel model)
        {
            try
            {
                // The click is counted before the URL is opened, so it is recorded even if opening
                // fails. TrackAdClicked handles its own exceptions.
                TrackAdClicked(model);
                var deviceId = MsDeviceId.GetHashedDeviceId();
                await processStarter.Run((x) => x.BuildAdvertisementUrl(model.LinkToOpen, deviceId));
            }
            catch (Exception ex)
            {
                logger.LogError("Failed to open ad link", ex);
                dialogService.ShowGenericError();
            }
        }

        private bool CanProcess() => !disposed && windowLoaded;

        private string GetDomain(string linkToOpen)
        {
            // The Uri constructor throws on a relative or malformed link, and both tracking
            // methods catch that.
            var uri = new Uri(linkToOpen);
            return uri.Host;
        }

        private void TrackAdShown(AdvertisementViewModel activeAd)
        {
            // Impressions are sent only when SendImpressions is true. A null config counts as
            // false.
            if (activeAd != null && adsConfig?.SendImpressions == true)
            {
                try
                {
                    var domain = GetDomain(activeAd.LinkToOpen);
                    ga4Analytics.TrackAddShown(domain);
                }
                catch (Exception ex)
                {
                    logger.LogError($"Failed to send ad shown", ex);
                }
            }
        }

        private void TrackAdClicked(AdvertisementViewModel activeAd)
        {
            if (activeAd != null)
            {
                try
                {
                    var domain = GetDomain(activeAd.LinkToOpen);
                    ga4Analytics.TrackAdClicked(domain);
                }
                catch (Exception ex)
                {
                    logger.LogError($"Failed to ad click", ex);
                }
            }
        }

        private AdvertisementViewModel GetFirstAdToShowOrDefault()
        {
            if (ads.Any())
            {
                // Random.Next(n) returns a value from 0 to n-1, so every ad has an equal chance of
                // being shown first.
                var randomIndex = random.Next(ads.Count);
                return ads[randomIndex];
            }

            return null;
        }
    }
}
