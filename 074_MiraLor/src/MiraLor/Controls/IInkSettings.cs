/*
 * Settings contract that keeps all ink brushes in one string property.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Controls;

[GenerateSettingsRepositoryExtensionMethods("IInkSettings")]
public interface IInkSettings : ISettings
{
    string Brushes { get; set; }
}
