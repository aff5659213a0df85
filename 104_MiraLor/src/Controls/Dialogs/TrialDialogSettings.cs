/*
 * Keeps the first UTC start time with the trial included in a shared settings repository. The
 * parameterless constructor resolves that repository from the service locator. Reads go to the
 * repository on each access, and a failed write is logged instead of thrown. The async setter
 * completes synchronously.
 */
using CommonServiceLocator;
using QuareFen.Configuration.LocalStorageSettings;
using MiraLor.Settings;
using QuareFen.Logging;
using OfficeSuite.Settings;

using System;
using System.Threading.Tasks;

namespace MiraLor.Controls.Dialogs
{
  public class TrialDialogSettings
  {
    private readonly ISharedSettingsRepository sharedSettingsRepository;

    public TrialDialogSettings() : this(ServiceLocator.Current.GetInstance<ISharedSettingsRepository>())
    {
    }

    public TrialDialogSettings(ISharedSettingsRepository sharedSettingsRepository)
    {
      this.sharedSettingsRepository = sharedSettingsRepository;
    }

    /// <summary>
    /// Nothing is cached here, so each read returns whatever the repository holds at that moment.
    /// </summary>
    public DateTime FirstStartWithTrialIncludedUtc => sharedSettingsRepository.Read<ITrialDialogSettings>().FirstStartWithTrialIncludedUtc;

    public async Task SetFirstStartWithTrialIncludedUtc(DateTime firstStartWithTrialIncludedUtc)
    {
      try
      {
        this.sharedSettingsRepository.Write(
          (ITrialDialogSettings settings) => settings.FirstStartWithTrialIncludedUtc = firstStartWithTrialIncludedUtc);
      }
      catch (Exception ex)
      {
        // The error is logged under the settings interface name, and the exception does not reach
        // the caller.
        Log.WriteError(typeof(ITrialDialogSettings).Name, $"Failed to write settings with Exception: {ex}");
      }

      await Task.CompletedTask;
    }
  }
}
