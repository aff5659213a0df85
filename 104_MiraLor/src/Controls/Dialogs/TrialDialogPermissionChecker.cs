/*
 * Decides whether the trial dialog may be shown. This is true only when the trial is enabled and
 * the minutes since the first start with the trial included have reached the configured
 * StartTrialFirstDisplay.
 */
using System;
using MiraLor;
using OfficeSuite.TagManager.Trial;

namespace MiraLor.Controls.Dialogs
{
  public class TrialDialogPermissionChecker
  {
		private TrialConfiguration _trialConfiguration;
		private TrialDialogSettings _trialMetadata;
		public TrialDialogPermissionChecker(TrialConfiguration configuration, TrialDialogSettings trialMetadata)
    {
			_trialConfiguration = configuration ?? throw new ArgumentNullException(nameof(configuration));
      _trialMetadata = trialMetadata ?? throw new ArgumentNullException(nameof(trialMetadata));
		}

    public bool ShouldDisplay()
    {
      bool result = false;

      if (_trialConfiguration.IsTrialEnabled)
      {
        // For example, a first start 90 minutes ago against a threshold of 60 gives 90 >= 60, so
        // the dialog is allowed. A first-start time in the future gives negative minutes.
        double timeSinceFirstStartMinutes = (DateTime.UtcNow - _trialMetadata.FirstStartWithTrialIncludedUtc).TotalMinutes;
        result = CheckFirstDisplay(_trialConfiguration.StartTrialFirstDisplay, timeSinceFirstStartMinutes);
      }

      return result;
    }

    private bool CheckFirstDisplay(double firstDisplayInMinutes, double timePassedInMinutes)
    {
      return timePassedInMinutes >= firstDisplayInMinutes;
    }
  }
}
