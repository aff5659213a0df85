/*
 * Detects the likely languages of a text by running the language identifier on a worker thread and
 * keeping only results marked reliable. The static semaphore lets only one detection run at a time
 * across every instance of the class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.LanguageIdentification;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.SpellCheck;
using OfficeSuite.Framework;

namespace OfficeSuite.Organizer.App.Core
{
	internal class LanguageIdentification : ILanguageIdentification
	{
		private const int numLanguagesToDetect = 5;

		// this slim will be static so the calls do not crash if performed from different instances of LanguageIdentification
		private static readonly SemaphoreSlim semaphore = new SemaphoreSlim(1);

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
				return await Task.Run(() =>
				{
					// A new identifier is built on each call and five is passed as the candidate
					// count; dropping unreliable results can leave the list empty.
					return new QuareFen.LanguageIdentification.LanguageIdentification().FindTopNMostFreqLangs(text, numLanguagesToDetect)
							.Where(x => x.IsReliable)
							.Select(x => x.Language).
							ToList();
				});
			}
			finally
			{
				// Releasing in finally keeps a throwing detection from blocking every later
				// caller.
				semaphore.Release();
			}
		}
	}
}
