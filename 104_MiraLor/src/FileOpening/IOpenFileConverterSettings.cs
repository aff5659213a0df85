/*
 * Persisted FileOpening setting that records whether the convert-and-open confirmation is
 * disabled.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.FileOpening
{
    [GenerateSettingsRepositoryExtensionMethods("FileOpening")]
    internal interface IOpenFileConverterSettings : ISettings
    {
        bool ConvertAndOpenConfirmationIsDisabled { get; set; }
    }
}
