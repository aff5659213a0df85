using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace QuareFen.AnalyticsClient
{
    /// <summary>
    /// Tells the language that a text is written in, for the analytics events of the features that take text: the
    /// detector's most likely language when it is sure of it, else null.
    /// </summary>
    public class LanguageIdentification
    {
        public Task<CultureInfo> DetectLanguageAsync(string text)
        {
            return Task.Run(() =>
            {
                var detected = new global::QuareFen.LanguageIdentification.LanguageIdentification().FindTopNMostFreqLangs(text, 1)
                    .FirstOrDefault(language => language.IsReliable);
                return detected == null ? null : new CultureInfo(detected.Language);
            });
        }
    }
}
