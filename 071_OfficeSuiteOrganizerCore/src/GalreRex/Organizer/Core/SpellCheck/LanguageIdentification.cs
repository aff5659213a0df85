/*
 * Returns the languages of a text that the external detector marks as reliable, running detection
 * on a thread-pool thread. A static semaphore lets only one detection run at a time across all
 * instances.
 */
using OfficeSuite.Framework;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.SpellCheck
{
    internal class LanguageIdentification : ILanguageIdentification
    {
		public LanguageIdentification(ILogger logger)
		{
			this.logger = logger;
		}
        public async Task<List<string>> DetectLanguageAsync(string text)
        {
			// The wait is awaited before the try, so Release in the finally runs only once the
			// slot is held.
			await semaphore.WaitAsync();

			try
			{
                return await Task.Run(() =>
                {
                    var identification = new QuareFen.LanguageIdentification.LanguageIdentification();
                    var languages = identification.FindTopNMostFreqLangs(text, numLanguagesToDetect);
                    // Up to numLanguagesToDetect candidates are requested and only the reliable
                    // ones are kept, so the list can be empty.
                    return languages.Where(x => x.IsReliable == true)
                        .Select(x => x.Language).ToList();
                });
			}
			finally
			{
				semaphore.Release();
			}
        }

        const int numLanguagesToDetect = 5;

		readonly ILogger logger;

		static readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);
	}
}
