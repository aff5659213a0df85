/*
 * Defers formatting of a localized string until ToString is called. For example, text "{0} of {1}"
 * with args (3, 10) gives "3 of 10". With args (3) the format throws, so the unformatted text is
 * returned instead.
 */
namespace OfficeSuite.Localization
{
    public sealed class LocalizedStringWithFormat
    {
        internal string Key;
        internal object[] Args;

        public LocalizedStringWithFormat(string key, params object[] args)
        {
            string localizationKey = key;
            object[] localizationArgs = args;
            Key = localizationKey;
            Args = localizationArgs;
        }
        public override string ToString()
        {
            try { return string.Format(Localize(), Args); }
            catch { return Localize() ?? string .Empty; }
        }
        string Localize()
        {
            string localizationKey = Key;
            // A null key makes string.Format throw, so ToString ends up returning an empty string.
            if (localizationKey is null)
                return null;
            return LocalizersRegistry.Localize(localizationKey);
        }
    }
}
