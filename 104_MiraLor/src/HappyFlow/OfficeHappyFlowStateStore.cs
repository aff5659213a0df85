/*
 * Keeps the happy-flow prompt state in the rate-us settings and moves older rating data into it
 * once. Read copies the settings into a HappyFlowState. Update copies, lets the caller change the
 * copy and writes it back inside one atomic read-write. MigrateLegacyState runs only while
 * HappyFlowMigrationVersion is 0. It takes legacy data from the product-rating provider on
 * Microsoft Store or Amazon-channel deployments and from the rate-us settings otherwise, then sets
 * the version to 1.
 */
using QuareFen.BrivoVia;
using QuareFen.Windows;
using MiraLor.RateService;
using MiraLor.Settings;
using OfficeSuite.Settings;
using OfficeSuite.TagManager.RateUs;
using System;

namespace MiraLor.HappyFlow;

internal sealed class OfficeHappyFlowStateStore(
	ISharedSettingsRepository settingsRepository,
	IRateProductSettingsProvider rateProductSettingsProvider,
	IDeploymentContext deploymentContext,
	IBrivoViaService brivoViaService) : IHappyFlowStateStore, IHappyFlowStateMigration
{
	/// <summary>
	/// Compared with the channel ignoring case.
	/// </summary>
	const string AmazonChannel = "amazon";

	readonly ISharedSettingsRepository settingsRepository =
		settingsRepository ?? throw new ArgumentNullException(nameof(settingsRepository));

	readonly IRateProductSettingsProvider rateProductSettingsProvider =
		rateProductSettingsProvider ?? throw new ArgumentNullException(nameof(rateProductSettingsProvider));

	readonly IDeploymentContext deploymentContext =
		deploymentContext ?? throw new ArgumentNullException(nameof(deploymentContext));

	readonly IBrivoViaService brivoViaService =
		brivoViaService ?? throw new ArgumentNullException(nameof(brivoViaService));

	public HappyFlowState Read() => ToState(settingsRepository.Read<IRateUsSettings>());

	public void Update(Action<HappyFlowState> update)
	{
		// The seven fields below are copied back by hand, so a field added to HappyFlowState must
		// also be added here and in ToState, or changes to it are lost.
		settingsRepository.ReadWriteAtomic(settings =>
		{
			var state = ToState(settings);
			update(state);
			settings.CurrentSurveyVersion = state.CurrentSurveyVersion;
			settings.ProductLaunches = state.ProductLaunches;
			settings.HappyFlowPermanentOptOut = state.PermanentOptOut;
			settings.LastDisplay = state.LastDisplayUtc;
			settings.HappyFlowOutcomeCooldownExpiryUtc = state.OutcomeCooldownExpiryUtc;
			settings.HappyFlowOpenedDocuments = state.OpenedDocuments;
			settings.HappyFlowSavedDocuments = state.SavedDocuments;
		});
	}

	public void MigrateLegacyState(RateUsConfiguration configuration)
	{
		if (configuration is null)
		{
			throw new ArgumentNullException(nameof(configuration));
		}

		var current = settingsRepository.Read<IRateUsSettings>();
		// This first check avoids reading the provider once migration is done. The check inside
		// the atomic block still guards against a migration that finished in between.
		if (current.HappyFlowMigrationVersion != 0)
		{
			return;
		}

		// A null ChannelProduct compares as not equal, so only a Microsoft Store deployment or the
		// Amazon channel uses the provider's values.
		var useProductRatingSettings = deploymentContext.DeploymentType.IsMicrosoftStore()
			|| string.Equals(
				brivoViaService.ChannelProduct?.Channel,
				AmazonChannel,
				StringComparison.InvariantCultureIgnoreCase);
		var legacyLaunches = useProductRatingSettings ? rateProductSettingsProvider.ProductLaunches : 0;
		var legacyLastDisplay = useProductRatingSettings ? rateProductSettingsProvider.LastDisplay : DateTime.MinValue;
		var legacyWasRated = useProductRatingSettings && rateProductSettingsProvider.VersionAlreadyRated;

		settingsRepository.ReadWriteAtomic(settings =>
		{
			if (settings.HappyFlowMigrationVersion != 0)
			{
				return;
			}

			if (!useProductRatingSettings)
			{
				// Other deployments read legacy values from the same settings record inside the
				// atomic block. A rating counts when LastRatedSurveyVersion is above 0.
				legacyLaunches = settings.ProductLaunches;
				legacyLastDisplay = settings.LastDisplay;
				legacyWasRated = settings.LastRatedSurveyVersion > 0;
			}

			// If the user had rated, with positive and negative waits of 90 and 30 days, the
			// cooldown is 90 days; an unrated user gets the close wait.
			var cooldownDays = legacyWasRated
				? Math.Max(configuration.DoNotShowAfterPositiveRateDays, configuration.DoNotShowAfterNegativeRateDays)
				: configuration.DoNotShowAfterCloseDays;
			// DateTime.MinValue means the prompt was never shown, so no cooldown is set.
			var cooldown = legacyLastDisplay == DateTime.MinValue
				? DateTime.MinValue
				: SafeAddDays(legacyLastDisplay, cooldownDays);

			settings.HappyFlowMigrationVersion = 1;
			// A survey version of 0 means none was stored, so the configured version is used; an
			// existing one is kept.
			if (settings.CurrentSurveyVersion == 0)
			{
				settings.CurrentSurveyVersion = configuration.SurveyVersion;
			}

			// Launch counts never decrease, and an existing display time or cooldown expiry is never
			// moved earlier.
			settings.ProductLaunches = Math.Max(settings.ProductLaunches, legacyLaunches);
			settings.LastDisplay = LaterOf(settings.LastDisplay, legacyLastDisplay);
			settings.HappyFlowOutcomeCooldownExpiryUtc = LaterOf(settings.HappyFlowOutcomeCooldownExpiryUtc, cooldown);
		});
	}

	static HappyFlowState ToState(IRateUsSettings settings) => new()
	{
		CurrentSurveyVersion = settings.CurrentSurveyVersion,
		ProductLaunches = settings.ProductLaunches,
		PermanentOptOut = settings.HappyFlowPermanentOptOut,
		LastDisplayUtc = settings.LastDisplay,
		OutcomeCooldownExpiryUtc = settings.HappyFlowOutcomeCooldownExpiryUtc,
		OpenedDocuments = settings.HappyFlowOpenedDocuments,
		SavedDocuments = settings.HappyFlowSavedDocuments,
	};

	/// <summary>
	/// When both are equal, the first value is returned.
	/// </summary>
	static DateTime LaterOf(DateTime first, DateTime second) => first >= second ? first : second;

	/// <summary>
	/// AddDays throws when the result falls outside the DateTime range. Any such result, early or
	/// late, becomes DateTime.MaxValue here.
	/// </summary>
	static DateTime SafeAddDays(DateTime value, int days)
	{
		try
		{
			return value.AddDays(days);
		}
		catch (ArgumentOutOfRangeException)
		{
			return DateTime.MaxValue;
		}
	}
}
