/*
 * Backs the reminder shown around the end of a card-free trial. On open it reads the days left,
 * GA4 flow data and trigger, then chooses a feature list and analytics tags depending on whether
 * trial days remain. Upgrade closes the dialog and runs the upgrader's go-premium command with the
 * stored trigger; Skip only closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Prism.Commands;
using QuareFen.Framework.Wpf.DialogService;
using MiraLor.DialogServices.Parameters;
using MiraLor.BrivoVia.Upgrade;
using MiraLor.Utils;
using MiraLor.Utils.Analytics;
using OfficeSuite.Localization;

namespace MiraLor.Controls.Dialogs.Trial.TrialWithoutCard
{
	public class TrialWithoutCardReminderViewModel : DialogAware
	{
		/// <summary>
		/// 50 × 1024 × 1024 × 1024 = 53,687,091,200 bytes, formatted with zero decimals into the
		/// second feature line.
		/// </summary>
		private const long TelreZoStorageInBytes = 50L * 1024L * 1024L * 1024L;

		private readonly IUpgrader upgrader;
		private readonly IGA4Analytics analytics;
		private GA4UserFlowData userFlowData;
		private TriggeredBySource userTrigger;
		/// <summary>
		/// Captured in the constructor, so the elapsed time reported by Upgrade counts from
		/// creation, not from when the dialog opened.
		/// </summary>
		private DateTime timeOfCreationUtc;

		public TrialWithoutCardReminderViewModel(IUpgrader upgrader, IGA4Analytics analytics)
		{
			this.upgrader = upgrader;
			this.analytics = analytics;

			UpgradeCommand = new DelegateCommand(Upgrade);
			SkipCommand = new DelegateCommand(Skip);
			timeOfCreationUtc = DateTime.UtcNow;
		}

		public override void OnDialogOpened(IDialogParameters parameters)
		{
			if (parameters is TrialWithoutCardReminderDialogParameters trialWithoutCardReminderDialogParameters)
			{
				TrialDaysLeft = trialWithoutCardReminderDialogParameters.TrialDaysLeft;
				userFlowData = trialWithoutCardReminderDialogParameters.UserFlowData;
				// Must follow the TrialDaysLeft assignment, because the tags it adds depend on
				// whether days remain.
				AddUserFlowDataIfMissing();
				userTrigger = trialWithoutCardReminderDialogParameters.UserTrigger;

				// With days left, the third line is Feature2. At zero or fewer days, Feature2 is
				// dropped, Feature3 moves up and Feature4 is added last.
				if (TrialDaysLeft > 0)
				{
					PremiumFeatures = new List<string>
					{
						LocalizersRegistry.Localize("OfficeSuitePersonalPromoFeature3"),
						string.Format(LocalizersRegistry.Localize("TrialWithoutCardReminderFeature1"), TelreZoStorageInBytes.ToKBytesString(0)),
						LocalizersRegistry.Localize("TrialWithoutCardReminderFeature2"),
						LocalizersRegistry.Localize("TrialWithoutCardReminderFeature3")
					};
				}
				else
				{
					PremiumFeatures = new List<string>
					{
						LocalizersRegistry.Localize("OfficeSuitePersonalPromoFeature3"),
						string.Format(LocalizersRegistry.Localize("TrialWithoutCardReminderFeature1"), TelreZoStorageInBytes.ToKBytesString(0)),
						LocalizersRegistry.Localize("TrialWithoutCardReminderFeature3"),
						LocalizersRegistry.Localize("TrialWithoutCardReminderFeature4")
					};
				}

				analytics.TrackPremiumHintShown(userFlowData, false);
			}
		}

		public int TrialDaysLeft { get; private set; }

		public IEnumerable<string> PremiumFeatures { get; private set; }

		public ICommand UpgradeCommand { get; }

		public ICommand SkipCommand { get; }

		private void Upgrade()
		{
			var elapsedTime = timeOfCreationUtc.SinceUtcNow();

			analytics.TrackPremiumHintClicked(userFlowData, elapsedTime);

			RaiseRequestClose(null);
			upgrader.GoPremiumCommand.Execute(userTrigger);
		}

		private void Skip()
		{
			RaiseRequestClose(null);
		}

		private void AddUserFlowDataIfMissing()
		{
			// Zero or negative days left take the ended-trial tags.
			if (TrialDaysLeft > 0)
			{
				this.userFlowData.TryAddHintType("2 day No CC trial end");
				this.userFlowData.TryAddFlow("upgrade_during_trial_no_cc");
			}
			else
			{
				this.userFlowData.TryAddHintType("No CC trial end");
				this.userFlowData.TryAddFlow("upgrade_after_trial_no_cc");
			}
		}
	}
}
