// Stand-in for QuareFen.LanguageIdentification's detector (not served here). Telling a text's languages needs language
// profiles that neither this stand-in nor any package served for .NET Framework holds, so it is sure of no language: it
// finds none, and the spell check that asks keeps its own languages.
using System.Collections.Generic;

namespace QuareFen.LanguageIdentification
{
    public class LanguageIdentification
    {
        /// <summary>
        /// The at most <paramref name="count"/> languages that the text is most likely written in, most likely first.
        /// </summary>
        public IEnumerable<DetectedLanguage> FindTopNMostFreqLangs(string text, int count)
        {
            return new List<DetectedLanguage>();
        }
    }

    /// <summary>
    /// One language found in a text, and whether the detector is sure of it.
    /// </summary>
    public class DetectedLanguage
    {
        public string Language { get; }

        public bool IsReliable { get; }
    }
}
