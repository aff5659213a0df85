using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace OfficeSuite.Organizer.Core.Translation
{
    /// <summary>
    /// Reads the service's answers: { "data": { "languages": [ { "language", "name" } ] } } and
    /// { "data": { "translations": [ { "translatedText" } ] } }, one translation per text sent, in order.
    /// </summary>
    public partial class GoogleCloudTranslationService
    {
        private static IReadOnlyList<QuareFen.Translation.Language> ParseLanguagesResponse(JToken response)
        {
            return response["data"]["languages"]
                .Select(language => new QuareFen.Translation.Language((string)language["language"], (string)language["name"]))
                .ToList();
        }

        private IReadOnlyList<string> ParseTranslateResponse(JToken response, IReadOnlyList<string> textToTranslate, bool isHtml)
        {
            var translations = response["data"]["translations"].Select(translation => (string)translation["translatedText"]).ToList();

            if (translations.Count != textToTranslate.Count)
            {
                throw new System.IO.InvalidDataException($"{translations.Count} translations for {textToTranslate.Count} texts");
            }

            // Plain text keeps the white space around it that the service drops; HTML keeps its markup as sent.
            return isHtml
                ? translations
                : translations.Select((translated, index) => HandleWhiteSpacesIfNeeded(textToTranslate[index], translated)).ToList();
        }
    }
}
