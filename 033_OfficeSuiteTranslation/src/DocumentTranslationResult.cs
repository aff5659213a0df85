/*
 * Carries a translation's downloaded file and its charged character count; the view model fills
 * TranslatedFileName later, because the file itself has a temporary name.
 */
using System.IO;

namespace OfficeSuite.Translation
{
    public class DocumentTranslationResult
    {
        public DocumentTranslationResult(FileInfo file, int chargedChars)
        {
            TranslatedFile = file;
            ChargedCharacters = chargedChars;
        }

        public string TranslatedFileName { get; set; }
        public FileInfo TranslatedFile { get; private set; }
        public int ChargedCharacters { get; private set; }
    }
}
