/*
 * Tracks which in-app IDs have had their trial used, keeping them as a JSON-serialized set of
 * strings in the shared ConsumedInApps setting. ConsumeTrial adds an ID inside an atomic
 * read-modify-write, and IsTrialConsumed deserializes the set and checks membership. Both throw on
 * a null or empty ID but log and swallow any storage or parsing error, so a failed check reports
 * false.
 */
using System;
using System.Collections.Generic;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Serialization;
using MiraLor.Serialization;
using OfficeSuite.Settings;

namespace MiraLor.Settings.StandaloneTrial
{
	internal class StandaloneTrialSettingsService : IStandaloneTrialSettingsService
	{
		private readonly ISharedSettingsRepository settingsRepository;
		private readonly ILogger logger;

		public StandaloneTrialSettingsService(ISharedSettingsRepository settingsRepository, ILogger logger)
		{
			this.settingsRepository = settingsRepository;
			this.logger = logger;
		}

		public void ConsumeTrial(string inAppId)
		{
			if (string.IsNullOrEmpty(inAppId))
			{
				// An empty string also raises ArgumentNullException here.
				throw new ArgumentNullException(nameof(inAppId));
			}

			try
			{
				ConsumeInAppCore(inAppId);
			}
			catch (Exception e)
			{
				var message = $"Error consuming trial in settings for in-app ID '{inAppId}'.";
				logger.LogError(message, e);
				// swallow exception, method should not fail
			}
		}

		public bool IsTrialConsumed(string inAppId)
		{
			if (string.IsNullOrEmpty(inAppId))
			{
				throw new ArgumentNullException(nameof(inAppId));
			}

			var result = false;

			try
			{
				result = IsTrialConsumedCore(inAppId);
			}
			catch (Exception e)
			{
				var message = $"Error checking if trial is consumed in settings for in-app ID '{inAppId}'.";
				logger.LogError(message, e);
				// swallow exception, method should not fail
			}

			return result;
		}

		private bool IsTrialConsumedCore(string inAppId)
		{
			var result = false;

			var trialSettings = settingsRepository.Read<IStandaloneTrialSettings>();
			if (trialSettings.ConsumedInApps != null)
			{
				var consumedInApps = ObjectSerializer.DeserializeFromJson(
					trialSettings.ConsumedInApps,
					JsonSourceGenerationContext.Default.HashSetString);
				// A stored JSON null deserializes to null and counts as not consumed.
				if (consumedInApps != null && consumedInApps.Contains(inAppId))
				{
					result = true;
				}
			}

			return result;
		}

		private bool ConsumeInAppCore(string inAppId)
		{
			var result = false;

			settingsRepository.ReadWriteAtomic(trialSettings =>
			{
				HashSet<string>? consumedInApps = null;
				if (trialSettings.ConsumedInApps != null)
				{
					consumedInApps = ObjectSerializer.DeserializeFromJson(
						trialSettings.ConsumedInApps,
						JsonSourceGenerationContext.Default.HashSetString);
				}
				// Covers both a missing setting and a stored JSON null, so the first consumption
				// starts a new set.
				if (consumedInApps == null)
				{
					consumedInApps = new HashSet<string>();
				}
				// Adding an ID that is already present leaves the set unchanged, but the set is
				// still serialized and written back.
				consumedInApps.Add(inAppId);

				trialSettings.ConsumedInApps = ObjectSerializer.SerializeToJson(consumedInApps,
					JsonSourceGenerationContext.Default.HashSetString);

				result = true;
			});

			// True only once the callback has run; ConsumeTrial ignores this value.
			return result;
		}
	}
}
