/*
 * Declares one settings flag, PossibleDataLossIsDisabled, tagged with the name Banderols for
 * generated repository extension methods.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Banderols.UI
{
    [GenerateSettingsRepositoryExtensionMethods("Banderols")]
    interface IPossibleDataLossSettings : ISettings
    {
        bool PossibleDataLossIsDisabled { get; set; }
    }
}
