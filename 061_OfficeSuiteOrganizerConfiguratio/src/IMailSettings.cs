/*
 * Declares the mail settings group with one delay value, which defaults to zero.
 */
using QuareFen.Configuration.LocalStorageSettings;
using System.ComponentModel;

namespace OfficeSuite.Organizer.Configuration
{
  [GenerateSettingsRepositoryExtensionMethods("IMailSettings")]
  public interface IMailSettings : ISettings
  {
    [DefaultValue(0d)]
    double WaitBeforeSetUnseenDelay { get; set; }
  }
}
