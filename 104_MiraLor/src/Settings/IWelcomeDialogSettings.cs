/*
 * Persisted flag recording whether the welcome dialog has already been displayed.
 */
using QuareFen.Configuration.LocalStorageSettings;

namespace MiraLor.Settings;

[GenerateSettingsRepositoryExtensionMethods(nameof(IWelcomeDialogSettings))]	
public interface IWelcomeDialogSettings : ISettings	
{	
    bool IsWelcomeDialogDisplayed { get; set; }	
}	
