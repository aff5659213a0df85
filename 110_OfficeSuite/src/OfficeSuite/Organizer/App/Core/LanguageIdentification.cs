/*
 * Detects a text's languages on a background thread and keeps only the results marked reliable.
 * The semaphore is static, so only one detection runs at a time across all instances, and other
 * callers wait their turn.
 */
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.App.Core
{
    using OfficeSuite.Framework;
    using System.Collections.Generic;
    using System.Linq;

    class LanguageIdentification : Organizer.Core.SpellCheck.ILanguageIdentification
    {
        private static readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);
        /// <summary>
        /// At most five candidates are requested, and unreliable ones are dropped, so the list can
        /// hold fewer or none.
        /// </summary>
        private const int numLanguagesToDetect = 5;
        private readonly ILogger logger;

        public LanguageIdentification(ILogger logger)
        {
            this.logger = logger;
        }

        public async Task<List<string>> DetectLanguageAsync(string text)
        {
            await semaphore.WaitAsync();
            try
            {
                return await Task.Run(
                                () =>
                                new QuareFen.LanguageIdentification.LanguageIdentification()
                                    .FindTopNMostFreqLangs(text, numLanguagesToDetect)
                                    .Where(x => x.IsReliable).Select(x => x.Language)
                                    .ToList());
            }
            finally
            {
                // The release sits in finally so that a failing detection does not leave later
                // callers blocked.
                semaphore.Release();
            }
        }
    }
}
