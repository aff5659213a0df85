/*
 * Holds one dictionaries URL, stored under a longer property name than the constructor argument.
 * Default fixes a single built-in URL.
 */
namespace OfficeSuite.TagManager.ProofingOptions;

public class ProofingOptionsConfiguration
{
    public ProofingOptionsConfiguration(string hunspellDictsUrl)
    {
        this.HunspellDictionariesUrl = hunspellDictsUrl;
    }

    public string HunspellDictionariesUrl { get; }

    public static ProofingOptionsConfiguration Default { get; } = new("https://cfg.quarefen.com/_data/OfficeSuite/dicts/");
}
