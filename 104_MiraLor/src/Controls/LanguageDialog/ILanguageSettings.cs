using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Controls.LanguageDialog
{
    /// <summary>
    /// Changing the repository key drops the stored language.
    /// </summary>
    [GenerateSettingsRepositoryExtensionMethods("LanguageDialog.ILanguageSettings")]
    internal interface ILanguageSettings : ISettings
    {
        /// <summary>
        /// Language code identifier. Check DictionaryManager for more info of language codes applicability
        /// Default value NULL.
        /// </summary>
        int? DefaultLanguageCode { get; set; }
    }
}
