/*
 * Decides which long-term free user promo, if any, to show. It uses the app's purchase state, the
 * recorded startup date, the remote LongTermFreeUserPromoConfiguration and the display counters in
 * the caller's settings. GetState first checks eligibility, then returns noPromo for a disabled
 * config, a too-recent install or a reached cap, and otherwise picks old, older or oldest by days
 * since startup.
 */
using System;
using System.Linq;
using QuareFen.Configuration.LocalStorageSettings;
using MiraLor;
using MiraLor.AppMode;
using MiraLor.Utils;
using OfficeSuite.BrivoVia.Data;
using PDFEditor.Apps.Common.Settings;
using PDFEditor.Apps.Common.TagManager.Configurations;

namespace PDFEditor.Apps.Common.Utils
{
	public class LongTermFreeUserPromoStateProvider
	{
		public LongTermFreeUserPromoStateProvider(
			ILongTermFreeUserPromoConfigProvider configProvider,
			IApplicationMode applicationMode,
			QuarefenRegistries quarefenRegistries)
		{
			this.configProvider = configProvider;
			this.applicationMode = applicationMode;
			this.quarefenRegistries = quarefenRegistries;
		}

		public LongTermFreeUserPromoState GetState(ILongTermFreeUserPromoSettings settings)
		{
			// Needs free mode plus at least one expired personal, non-trial subscription. A null
			// Purchase or ExpiredSubscriptions makes the left side null, which reads as not
			// eligible.
			bool eligibleForPromo = applicationMode.IsFree &&
			                        applicationMode.Purchase?.ExpiredSubscriptions?.FirstOrDefault(IsEligible) != null;
			DateTime startupDate;
			if (!eligibleForPromo || !quarefenRegistries.TryReadStartupDate(out startupDate))
			{
				return LongTermFreeUserPromoState.noPromo;
			}

			DateTime now = DateTime.UtcNow;
			// Whole days, truncated, so 179 days and 23 hours counts as 179.
			int daysSinceStartup = (now - startupDate).Days;
			LongTermFreeUserPromoConfiguration config = configProvider.GetLongTermFreeUserPromoConfig();
			bool displayedToday = settings.LastDisplayed.Date == now.Date;
			// False whenever the promo was shown today, so on that day only the daily cap applies.
			// With defaults, a user shown on 3 earlier days this month gets noPromo, while one
			// last shown today keeps seeing it until ViewsToday reaches 2.
			bool displayedCurrentMonth = !displayedToday && settings.LastDisplayed.Month == now.Month && settings.LastDisplayed.Year == now.Year;

			if (!config.IsEnabled
			    || daysSinceStartup < config.DaysSinceInstallThresholdOld
			    || settings.TotalDaysShown >= config.MaxDaysShown
			    || (displayedToday && settings.ViewsToday >= config.MaxViewsPerDay)
			    || (displayedCurrentMonth && settings.DaysShownCurrentMonth >= config.MaxDaysShownPerMonth))
			{
				return LongTermFreeUserPromoState.noPromo;
			}

			// Thresholds are checked from the highest down: with defaults, 400 days gives oldest,
			// 300 gives older and 200 gives old.
			if (daysSinceStartup >= config.DaysSinceInstallThresholdOldest)
			{
				return LongTermFreeUserPromoState.oldest;
			}
			if (daysSinceStartup >= config.DaysSinceInstallThresholdOlder)
			{
				return LongTermFreeUserPromoState.older;
			}
			return LongTermFreeUserPromoState.old;
		}

		/// <summary>
		/// Valid subscriptions only. No Trial or Extra.
		/// </summary>
		private static bool IsEligible(ExpiredSubscription expiredSubscription)
		{
			// Any WasInTrialPeriod value other than true passes.
			return expiredSubscription.WasInTrialPeriod != true
			       && IsPersonalSubscription(expiredSubscription.NumAccounts, expiredSubscription.HasVariableAccounts);
		}

		/// <summary>
		/// A Support Site check for NumAccounts and HasVariableAccounts.
		/// </summary>
		/// <returns>True if application billing purchase is personal</returns>
		private static bool IsPersonalSubscription(int numAccounts, bool hasVariableAccounts)
		{
			return (numAccounts == 1) && (hasVariableAccounts == false);
		}

		private readonly ILongTermFreeUserPromoConfigProvider configProvider;
		private readonly IApplicationMode applicationMode;
		private readonly QuarefenRegistries quarefenRegistries;

	}
}
