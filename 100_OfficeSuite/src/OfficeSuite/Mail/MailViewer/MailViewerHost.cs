/*
 * Translates text for the mail viewer page and reports the outcome through events. Translate
 * counts characters, checks them against a rate limiter and calls the translation service,
 * recording usage only on success. A semaphore lets one translation run at a time, and a shared
 * cancellation source lets CancelCurrentTranslateRequest abort the latest call.
 * NotifyTranslatedBodyAvailable forwards finished translated content as an event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Telemetry;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.Core.Translation;
using OfficeSuite.Organizer.Common.Services;

namespace OfficeSuite.Mail.MailViewer
{
    public class MailViewerHost
    {
        private readonly ILogger logger;
        private readonly ITranslationService translationService;
        private readonly IMailTranslationsRateLimiter mailTranslationsRateLimiter;
        private readonly ITelemetry telemetry;
        /// <summary>
        /// Source for the latest Translate call. Each call replaces it and
        /// CancelCurrentTranslateRequest cancels it, both under syncRoot.
        /// </summary>
        private CancellationTokenSource translateCancellationTokenSource;
        private readonly object syncRoot = new object();

        public event EventHandler<LanguageTranslationFailedReason> TranslationFailed;
        public event EventHandler TranslationSuccessful;
        public event EventHandler<TranslatedContentEventArgs> TranslatedContentAvailable;
        /// <summary>
        /// One slot, so Translate calls reach the service one at a time.
        /// </summary>
        private readonly SemaphoreSlim translateSemaphore = new SemaphoreSlim(1);

        public MailViewerHost(
            ILogger logger,
            ITranslationService translationService,
            IMailTranslationsRateLimiter mailTranslationsRateLimiter,
            ITelemetry telemetry)
        {
            this.logger = logger;
            this.translationService = translationService;
            this.mailTranslationsRateLimiter = mailTranslationsRateLimiter;
            this.telemetry = telemetry;
        }

        public async Task<List<object>> Translate(
            List<object> texts,
            string fromLanguage,
            string toLanguage)
        {
            CancellationToken cancellationToken;
            lock (syncRoot)
            {
                // A new call disposes the previous source without cancelling it, so an earlier
                // call keeps running, but a later CancelCurrentTranslateRequest reaches only this
                // call.
                translateCancellationTokenSource?.Dispose();
                translateCancellationTokenSource = new CancellationTokenSource();
                // The token is read inside the lock, so it always belongs to this call's source.
                cancellationToken = translateCancellationTokenSource.Token;
            }
            
            IReadOnlyList<string> translations = new List<string>();
            bool success = false;
            MailTranslationsRateLimiterResult rateLimiterResult = MailTranslationsRateLimiterResult.Success;

            // The wait does not take the token, so a cancelled call still waits its turn and then
            // returns an empty list at the check below.
            await translateSemaphore.WaitAsync();

            try
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return new List<object>();
                }

                // OfType keeps only non-null strings, so other entries from the page are dropped
                // and GetSymbolsCount never reads a null.
                var textNodes = texts.OfType<string>().ToList();
                var symbolsToTranslateCount = GetSymbolsCount((textNodes));

                // Limits are checked before the service is called, and usage is added only after a
                // successful translation. For example, the texts "Hi" and "there" count as 7
                // symbols.
                rateLimiterResult = await mailTranslationsRateLimiter.CheckLimitsAsync(symbolsToTranslateCount);

                if (rateLimiterResult == MailTranslationsRateLimiterResult.Success)
                {
                    translations = await translationService.TranslatePlainText(
                        fromLanguage,
                        toLanguage,
                        textNodes,
                        cancellationToken
                    );

                    // success is set before usage is recorded, so if
                    // AddToTranslatedSymbolsPerUserAsync throws, the exception is logged but the
                    // call still reports success and returns the translations.
                    success = true;
                    await mailTranslationsRateLimiter.AddToTranslatedSymbolsPerUserAsync(symbolsToTranslateCount);
                }
            }
            catch (OperationCanceledException)
            {
                // Ignore cancelations
            }
            catch (Exception exception)
            {
                telemetry.SendException(exception, false);
                logger.LogError(exception);
            }
            finally
            {
                translateSemaphore.Release();
            }

            // A cancelled call raises neither event. An OperationCanceledException from the
            // service while the token is not cancelled falls into the failure branch as a service
            // error.
            if (!cancellationToken.IsCancellationRequested)
            {
                if (success)
                {
                    TranslationSuccessful?.Invoke(this, EventArgs.Empty);
                }
                else
                {
                    // Any failure that is not a limit is reported as a service error, including
                    // exceptions.
                    var failReason = LanguageTranslationFailedReason.RemoteServiceError;

                    if (rateLimiterResult == MailTranslationsRateLimiterResult.MaxSymbolsPerMailLimitReached)
                    {
                        failReason = LanguageTranslationFailedReason.MaxSymbolsPerMailLimitReached;
                    }
                    else if (rateLimiterResult == MailTranslationsRateLimiterResult.MaxSymbolsPerUserLimitReached)
                    {
                        failReason = LanguageTranslationFailedReason.MaxSymbolsPerUserLimitReached;
                    }

                    TranslationFailed?.Invoke(this, failReason);
                }
            }

            return translations.Cast<object>().ToList();
        }

        public Task NotifyTranslatedBodyAvailable(
            string toLanguage,
            string subject,
            string content)
        {
            // Raised synchronously on the caller's thread; the returned task is already complete.
            TranslatedContentAvailable?.Invoke(this, new TranslatedContentEventArgs(toLanguage, subject, content));

            return Task.CompletedTask;
        }

        public void CancelCurrentTranslateRequest()
        {
            lock (syncRoot)
            {
                translateCancellationTokenSource?.Cancel();
            }
        }

        private int GetSymbolsCount(IReadOnlyList<string> textNodes)
        {
            int symbolCount = 0;

            for (int i = 0; i < textNodes.Count; i++)
            {
                symbolCount += textNodes[i].Length;
            }

            return symbolCount;
        }
    }
}
