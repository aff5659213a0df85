/*
 * Copies settings kept in the older module configuration into the newer repository-backed settings
 * types as migration step 2. Execute uses the current application ID to decide which copy steps
 * run, and passes each step separately to RunSafelyAndLogOnFail along with the text of its lambda
 * as a label. Every step follows the same pattern: read the target settings object from the
 * repository, assign the matching values from the old object, then write it back. List values and
 * nested display settings are not copied as objects but serialized to JSON strings with
 * source-generated type info.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization.Metadata;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Serialization;
using OfficeSuiteConfiguration = MiraLor.Settings.OfficeSuiteConfiguration;
using MiraLor.Settings;
using MiraLor.Settings.Migrations;
using PDFCommon.Serialization;

namespace PDFCommon.Settings.Migrations
{
	/// <summary>
	/// Defines migration to <see langword="version"/> 2.
	/// </summary>
	internal class PdfSettingsMigration_2 : JsonSettingsMigration
	{
		/// <summary>
		/// Creates a new instance of the <see cref="PdfSettingsMigration_2"/> class.
		/// </summary>
		public PdfSettingsMigration_2()
		{
		}

		/// <inheritdoc/>
		public override void Execute(ISettingsRepository settingsRepository)
		{
			// The PDF-only and PDF Extra-only steps run whatever the current application is, so
			// old values from both apps reach IApplicationSettings. Each step rereads that object
			// before writing instead of sharing one instance.
			RunSafelyAndLogOnFail(
				() => MigratePdfOnlySettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.PDFApp),
				"() => MigratePdfOnlySettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.PDFApp)");

			RunSafelyAndLogOnFail(
				() => MigratePdfExtraOnlySettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.PDFExtraApp),
				"() => MigratePdfExtraOnlySettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.PDFExtraApp)");

			MiraLor.Settings.IPDFSettings? pdfSettings = null;
			// pdfSettings stays null for any ID other than PDF or PDF_Extra, and the signature
			// count step is then skipped. For example, under PDF_Extra it points at the
			// PDFExtraApp settings.
			var currentAppID = MiraLor.EldaNix.ApplicationID;
			if (currentAppID == MiraLor.ApplicationID.PDF)
			{
				pdfSettings = OfficeSuiteConfiguration.Module.ReadOnly.PDFApp;
			}
			else if (currentAppID == MiraLor.ApplicationID.PDF_Extra)
			{
				pdfSettings = OfficeSuiteConfiguration.Module.ReadOnly.PDFExtraApp;
			}

			if (pdfSettings != null)
			{
				// Runs after the two steps above, so SignaturesCount from the running app is
				// written into the same IApplicationSettings they already updated.
				RunSafelyAndLogOnFail(
					() => MigratePdfSettings(settingsRepository, pdfSettings),
					"() => MigratePdfSettings(settingsRepository, pdfSettings)");
			}

			// Win-back and rate-us values are moved only when PDF_Extra is running; under any
			// other ID those targets are left as they are.
			if (currentAppID == MiraLor.ApplicationID.PDF_Extra)
			{
				RunSafelyAndLogOnFail(
					() => MigratePdfExtraWinBackSettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.PDFExtraApp.WinBackSettings),
					"() => MigratePdfExtraWinBackSettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.PDFExtraApp.WinBackSettings)");

				RunSafelyAndLogOnFail(
					() => MigratePdfExtraRateUsSettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.PDFExtraApp.RateUsSettings),
					"() => MigratePdfExtraRateUsSettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.PDFExtraApp.RateUsSettings)");
			}

			// This step and the two after it run for every application ID.
			RunSafelyAndLogOnFail(
				() => MigrateWhatIsNewsSettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.WhatIsNew),
				"() => MigrateWhatIsNewsSettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.WhatIsNew)");

			RunSafelyAndLogOnFail(
				() => MigrateTipOfTheDayDialogSettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.TipOfTheDay),
				"() => MigrateTipOfTheDayDialogSettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.TipOfTheDay)");

			RunSafelyAndLogOnFail(
				() => MigratePromotionsAdmissionSettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.PromotionsAdmission),
				"() => MigratePromotionsAdmissionSettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.PromotionsAdmission)");

			// The welcome onboarding state is moved only under PDF.
			if (currentAppID == MiraLor.ApplicationID.PDF)
			{
				RunSafelyAndLogOnFail(
					() => MigrateWelcomeOnboardingDialogSettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.WelcomeOnboarding),
					"() => MigrateWelcomeOnboardingDialogSettings(settingsRepository, OfficeSuiteConfiguration.Module.ReadOnly.WelcomeOnboarding)");
			}
		}

		private void MigratePdfSettings(ISettingsRepository settingsRepository, MiraLor.Settings.IPDFSettings pdfSettings)
		{
			// Only SignaturesCount is changed here; the object read from the repository keeps
			// every other value it already held when it is written back.
			var settings = settingsRepository.Read<IApplicationSettings>();

			settings.SignaturesCount = pdfSettings.SignaturesCount;

			settingsRepository.Write(settings);
		}

		private void MigratePdfOnlySettings(ISettingsRepository settingsRepository, MiraLor.Settings.IPDFSettings pdfSettings)
		{
			var settings = settingsRepository.Read<IApplicationSettings>();

			// A null language list is stored as an empty JSON array, so the new setting always
			// holds a serialized array. The value is stored as a JSON string and uses the QuareFen
			// serialization context.
			settings.OCRLanguages = ((IEnumerable<string>?)pdfSettings.OCRLanguages ?? Enumerable.Empty<string>()).SerializeToJson(QuareFen.Serialization.QuareFenJsonSourceGenerationContext.Default.IEnumerableString);
			// The compression flag, percentage, DPI flag and DPI value are copied as they are,
			// with no range checks.
			settings.IsCompressImagesEnabled = pdfSettings.IsCompressImagesEnabled;
			settings.CompressImagesPercentage = pdfSettings.CompressImagesPercentage;
			settings.IsCompressImagesDpiEnabled = pdfSettings.IsCompressImagesDpiEnabled;
			settings.CompressImagesDpi = pdfSettings.CompressImagesDpi;

			settingsRepository.Write(settings);
		}

		private void MigratePdfExtraOnlySettings(ISettingsRepository settingsRepository, MiraLor.Settings.IPDFExtraSettings pdfSettings)
		{
			var settings = settingsRepository.Read<IApplicationSettings>();

			// ScanRecognizeText is read through the IPDFSettings interface type of the same
			// object, unlike the other properties in this method.
			settings.ScanRecognizeText = ((MiraLor.Settings.IPDFSettings)pdfSettings).ScanRecognizeText;
			settings.PageWidth = pdfSettings.PageWidth;
			settings.PageHeight = pdfSettings.PageHeight;
			settings.Paper = pdfSettings.Paper;

			// Same null-to-empty rule as the OCR languages: a missing pinned feature list becomes
			// the string of an empty JSON array.
			settings.PinnedHomeScreenFeatures = ((IEnumerable<string>?)pdfSettings.PinnedHomeScreenFeatures ?? Enumerable.Empty<string>()).SerializeToJson(QuareFen.Serialization.QuareFenJsonSourceGenerationContext.Default.IEnumerableString);
			settings.OnboardingStarted = pdfSettings.OnboardingStarted;
			settings.IsLeftPaneCollapsed = pdfSettings.IsLeftPaneCollapsed;
			settings.IsRightPaneCollapsed = pdfSettings.IsRightPaneCollapsed;

			settingsRepository.Write(settings);
		}

		private void MigratePdfExtraWinBackSettings(ISettingsRepository settingsRepository, MiraLor.Settings.IOldPdfExtraWinBackSettings oldWinBackSettings)
		{
			var settings = settingsRepository.Read<IPdfExtraWinBackSettings>();
			// ExpirationTime is copied unconditionally, while the dialog and banderol blocks below
			// are each copied only when the old block is present.
			settings.ExpirationTime = oldWinBackSettings.ExpirationTime;

			// A null old block leaves settings.DialogSettings at whatever value was read from the
			// repository.
			if (oldWinBackSettings.DialogSettings != null)
			{
				// The three display counters are copied into a PdfExtraWinBackDisplaySettings and
				// stored as a JSON string, using the PDFCommon serialization context rather than
				// the QuareFen one.
				var pdfExtraWinBackDisplaySettings = new PdfExtraWinBackDisplaySettings()
				{
					DisplayDay = oldWinBackSettings.DialogSettings.DisplayDay,
					DisplayCount = oldWinBackSettings.DialogSettings.DisplayCount,
					DisplayCountPerDay = oldWinBackSettings.DialogSettings.DisplayCountPerDay
				};

				settings.DialogSettings = pdfExtraWinBackDisplaySettings.SerializeToJson(PDFCommon.Serialization.PdfJsonSourceGenerationContext.Default.PdfExtraWinBackDisplaySettings);
			}

			if (oldWinBackSettings.BanderolSettings != null)
			{
				// Same conversion as the dialog block, applied to the banderol settings and stored
				// in BanderolSettings.
				var pdfExtraWinBackDisplaySettings = new PdfExtraWinBackDisplaySettings()
				{
					DisplayDay = oldWinBackSettings.BanderolSettings.DisplayDay,
					DisplayCount = oldWinBackSettings.BanderolSettings.DisplayCount,
					DisplayCountPerDay = oldWinBackSettings.BanderolSettings.DisplayCountPerDay
				};

				settings.BanderolSettings = pdfExtraWinBackDisplaySettings.SerializeToJson(PDFCommon.Serialization.PdfJsonSourceGenerationContext.Default.PdfExtraWinBackDisplaySettings);
			}

			// Nothing is persisted without this write; the assignments above only change the
			// object that was read.
			settingsRepository.Write(settings);
		}

		private void MigratePdfExtraRateUsSettings(ISettingsRepository settingsRepository, MiraLor.Settings.IOldPdfExtraRateUsSettings oldRateUsSettings)
		{
			// The version, the date and the three document counters are copied one to one, with no
			// conversion.
			var settings = settingsRepository.Read<IPdfExtraRateUsSettings>();
			settings.DoNotShowVersion = oldRateUsSettings.DoNotShowVersion;
			settings.DoNotShowBeforeDate = oldRateUsSettings.DoNotShowBeforeDate;
			settings.OpenedDocuments = oldRateUsSettings.OpenedDocuments;
			settings.SavedDocuments = oldRateUsSettings.SavedDocuments;
			settings.ConvertedDocuments = oldRateUsSettings.ConvertedDocuments;

			settingsRepository.Write(settings);
		}

		private void MigrateWhatIsNewsSettings(ISettingsRepository settingsRepository, MiraLor.Settings.IOldWhatIsNewSettings oldWhatIsNewSettings)
		{
			// Only ShowedVersion is carried over into the new What's New settings.
			var settings = settingsRepository.Read<MiraLor.Settings.IWhatIsNewSettings>();

			settings.ShowedVersion = oldWhatIsNewSettings.ShowedVersion;

			settingsRepository.Write(settings);
		}

		private void MigrateTipOfTheDayDialogSettings(ISettingsRepository settingsRepository, MiraLor.Settings.IOldTipOfTheDayDialogSettings oldTipOfTheDayDialogSettings)
		{
			var settings = settingsRepository.Read<MiraLor.Settings.ITipOfTheDayDialogSettings>();

			// Both the tip number and the last display time are copied in a single read and write
			// pair.
			settings.TipNumber = oldTipOfTheDayDialogSettings.TipNumber;
			settings.LastTimeDisplayed = oldTipOfTheDayDialogSettings.LastTimeDisplayed;

			settingsRepository.Write(settings);
		}

		private void MigratePromotionsAdmissionSettings(ISettingsRepository settingsRepository, MiraLor.Settings.IOldPromotionsAdmissionSettings oldPromotionsAdmissionSettings)
		{
			var settings = settingsRepository.Read<MiraLor.Settings.IPromotionsAdmissionSettings>();

			// Only AllowForVersion is carried over; other promotion settings in the target stay as
			// read.
			settings.AllowForVersion = oldPromotionsAdmissionSettings.AllowForVersion;

			settingsRepository.Write(settings);
		}

		private void MigrateWelcomeOnboardingDialogSettings(ISettingsRepository settingsRepository, MiraLor.Settings.IOldWelcomeOnboardingDialogSettings oldWelcomeOnboardingDialogSettings)
		{
			var settings = settingsRepository.Read<MiraLor.Settings.IWelcomeOnboardingDialogSettings>();

			// Only the displayed flag is carried over into the new onboarding settings.
			settings.IsOnboardingDisplayed = oldWelcomeOnboardingDialogSettings.IsOnboardingDisplayed;

			settingsRepository.Write(settings);
		}
	}
}
