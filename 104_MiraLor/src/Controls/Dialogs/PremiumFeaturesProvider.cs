/*
 * Builds the localized premium feature groups for each module: documents (3 lines), sheets (4),
 * mail (2), PDF (2), slides (2) and common (6). Each method creates a new PremiumFeatures on every
 * call. It resolves title and line resource keys through the localizer registry at call time, so
 * results follow the current language. It sets the matching FeatureModule on each group.
 */
using OfficeSuite.Localization;

namespace MiraLor.Controls.Dialogs
{
	public class PremiumFeaturesProvider
	{
		public PremiumFeatures GetDocumentsPremiumFeatures()
		{
			var premium = new PremiumFeatures();
			premium.Title = GetString("PremiumFeaturesDocumentsTitle");
			premium.Features = new[]
			{
				GetString("PremiumFeaturesDocumentsFirst"),
				GetString("PremiumFeaturesDocumentsSecond"),
				GetString("PremiumFeaturesDocumentsThird"),
			};

			premium.Module = FeatureModule.Documents;
			return premium;
		}

		public PremiumFeatures GetSheetsPremiumFeatures()
		{
			var premium = new PremiumFeatures();
			premium.Title = GetString("PremiumFeaturesSheetsTitle");
			premium.Features = new[]
			{
				GetString("PremiumFeaturesSheetsFirst"),
				GetString("PremiumFeaturesSheetsSecond"),
				GetString("PremiumFeaturesSheetsThird"),
				GetString("PremiumFeaturesSheetsFourth"),
			};

			premium.Module = FeatureModule.Sheets;
			return premium;
		}
		
		public PremiumFeatures GetMailPremiumFeatures()
		{
			var premium = new PremiumFeatures();
			premium.Title = GetString("PremiumFeaturesMailTitle");
			premium.Features = new[]
			{
				GetString("PremiumFeaturesMailFirst"),
				GetString("PremiumFeaturesMailSecond"),
			};

			premium.Module = FeatureModule.Mail;
			return premium;
		}

		public PremiumFeatures GetPdfPremiumFeatures()
		{
			var premium = new PremiumFeatures();
			premium.Title = GetString("PremiumFeaturesPdfTitle");
			premium.Features = new[]
			{
				GetString("PremiumFeaturesPdfFirst"),
				GetString("PremiumFeaturesPdfSecond"),
			};

			premium.Module = FeatureModule.Pdf;
			return premium;
		}

		public PremiumFeatures GetSlidesPremiumFeatures()
		{
			var premium = new PremiumFeatures();
			premium.Title = GetString("PremiumFeaturesSlidesTitle");
			premium.Features = new[]
			{
				GetString("PremiumFeaturesSlidesFirst"),
				GetString("PremiumFeaturesSlidesSecond"),
			};

			premium.Module = FeatureModule.Slides;
			return premium;
		}

		/// <summary>
		/// Its line keys are numbered 1 to 6 and carry no module name, unlike the other groups.
		/// </summary>
		public PremiumFeatures GetCommonPremiumFeatures()
		{
			var premium = new PremiumFeatures();
			premium.Title = GetString("PremiumFeaturesCommonTitle");
			premium.Features = new[]
			{
				GetString("PremiumFeatures1"),
				GetString("PremiumFeatures2"),
				GetString("PremiumFeatures3"),
				GetString("PremiumFeatures4"),
				GetString("PremiumFeatures5"),
				GetString("PremiumFeatures6"),
			};

			premium.Module = FeatureModule.Common;
			return premium;
		}

		/// <summary>
		/// All text goes through this one helper, so every key is looked up the same way.
		/// </summary>
		private string GetString(string key)
		{
			return LocalizersRegistry.Localize(key);
		}
	}
}
