/*
 * Declares the general mail settings group. ShowThreads and MailLayoutOptions are the only members
 * without a DefaultValue attribute.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System.ComponentModel;

namespace OfficeSuite.Organizer.Configuration
{
  [GenerateSettingsRepositoryExtensionMethods("IGeneralSettings")]
  public interface IGeneralSettings : ISettings
  {
    [DefaultValue(true)]
    bool PerformIsDefaultMailClientCheckOnStartup { get; set; }

    bool ShowThreads { get; set; }

    [DefaultValue(true)]
    bool PromptForConfirmPermanentDeleteOfMessage { get; set; }

    int MailLayoutOptions { get; set; }
  }
}
