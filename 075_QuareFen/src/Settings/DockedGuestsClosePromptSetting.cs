/*
 * Exposes one boolean setting under the product path, with reads through IsEnabled and writes
 * through TrySetEnabled both passed straight to a RegistryFlagSetting built once in the
 * constructor with defaultWhenMissing set to true.
 */
namespace QuareFen.Settings
{
    public class DockedGuestsClosePromptSetting
    {
        private const string ValueName = "DockedModulesClosePrompt";

        private readonly RegistryFlagSetting flag;

        public DockedGuestsClosePromptSetting(string productRegistryPath)
        {
            this.flag = new RegistryFlagSetting(productRegistryPath, ValueName, defaultWhenMissing: true);
        }

        public bool IsEnabled
        {
            get
            {
                return this.flag.IsEnabled;
            }
        }

        public bool TrySetEnabled(bool enabled)
        {
            return this.flag.TrySetEnabled(enabled);
        }
    }
}
