/*
 * Checks synchronously whether a language is supported, and downloads the dictionary for a
 * language code asynchronously.
 */
using System.Threading.Tasks;

namespace MiraLor.ViewModels.ProofingOptions
{
    public interface IProofingLanguageDictionaryResourceProvider
    {
        bool IsLanguageSupported(string langCode);

        Task DownloadDictionaryFor(string langCode);
    }
}
