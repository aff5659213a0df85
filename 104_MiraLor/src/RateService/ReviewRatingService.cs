/*
 * Decides whether to show a rating survey from remote configuration and stored counters. When the
 * configured survey version rises, the counters are reset first, so a new survey starts counting
 * launches and delay from zero.
 */
using MiraLor.AppMode;
using MiraLor.Settings;
using MiraLor.TagManager.Providers.RateUs;
using OfficeSuite.Settings;
using OfficeSuite.TagManager;
using OfficeSuite.TagManager.RateUs;
using System;

namespace MiraLor.RateService
{
	public class ReviewRatingService : RateProductServiceBase
	{
		private readonly IRateUsConfigurationProvider rateUsConfigProvider;
		private readonly ISharedSettingsRepository settingsRepository;

		public ReviewRatingService(IRateUsConfigurationProvider rateUsConfigProvider, ISharedSettingsRepository settingsRepository, IApplicationMode applicationMode)
			: base(applicationMode)
		{
			this.rateUsConfigProvider = rateUsConfigProvider;
			this.settingsRepository = settingsRepository;
		}

		public override bool ShouldRateProduct()
		{
			RateUsConfiguration config = rateUsConfigProvider.GetRateUsConfig();

			// Runs before settings are read, so the checks below see any counters this reset.
			RestartRateCountersIfNeeded(config);

			IRateUsSettings settings = settingsRepository.Read<IRateUsSettings>();
			// A survey already rated at this version or newer is never shown again.
			if (settings.LastRatedSurveyVersion >= config.SurveyVersion)
			{
				return false;
			}
			if (!config.IsEnabled)
			{
				return false;
			}
			if (!IsRateApplicableForCurrentUser(config.CustomerType))
			{
				return false;
			}
			if (settings.ProductLaunches < config.ProductLaunches)
			{
				return false;
			}

			// An unset LastDisplay is DateTime.MinValue, so the gap is huge and passes. With
			// DelayInDays 7 and a display 3 days ago, this returns false.
			if ((DateTime.UtcNow - settings.LastDisplay).TotalDays < config.DelayInDays)
			{
				return false;
			}

			return true;
		}

		private void RestartRateCountersIfNeeded(RateUsConfiguration config)
		{
			IRateUsSettings settings = settingsRepository.Read<IRateUsSettings>();

			// A stored version of 0 means none was recorded; the config's version is then saved
			// without clearing counters. The atomic update checks again inside so a concurrent
			// write is not overwritten needlessly.
			if (settings.CurrentSurveyVersion == default)
			{
				settingsRepository.ReadWriteAtomic(settings =>
				{
					if (settings.CurrentSurveyVersion != config.SurveyVersion)
					{
						settings.CurrentSurveyVersion = config.SurveyVersion;
					}
				});
			}
			else if (settings.CurrentSurveyVersion < config.SurveyVersion)
			{
				// Only a newer configured survey version clears the counters; an older or equal
				// one leaves them alone.
				RestartRateCounters(config.SurveyVersion);
			}
		}

		/// <summary>
		/// LastRatedSurveyVersion is left unchanged, so past ratings still block older surveys.
		/// </summary>
		private void RestartRateCounters(int surveyVersion)
		{
			settingsRepository.Write(settings =>
			{
				settings.CurrentSurveyVersion = surveyVersion;
				settings.ProductLaunches = 0;
				settings.LastDisplay = default;
			});
		}
	}
}
