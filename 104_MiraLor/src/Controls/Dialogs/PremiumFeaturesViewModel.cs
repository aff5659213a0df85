/*
 * Premium-features wizard step that keeps the groups intact and tracks which module's group is
 * currently shown.
 */
using System.Collections.Generic;

namespace MiraLor.Controls.Dialogs
{
	public class PremiumFeaturesViewModel : TrialStepViewModel
	{
		private PremiumFeatures currentModulePremiumFeatures;

		public PremiumFeaturesViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, IPremiumFeatures premiumFeatures) 
			: base(stepTransition, defaultNavigateBackStep)
		{
			LoadPremiumFeatures(premiumFeatures);
		}

		public override string Id { get { return "PremiumFeatures"; } }

		/// <summary>
		/// Set from the constructor and stored as returned, with no copy into a list; a plain
		/// auto-property, so assigning it raises no change notification.
		/// </summary>
		public IEnumerable<PremiumFeatures> PremiumFeatures { get; set; }

		public PremiumFeatures CurrentModulePremiumFeatures
		{
			get { return currentModulePremiumFeatures; }

			// SetProperty raises change notification, so bound views refresh when the shown group
			// changes.
			set
			{
				SetProperty(ref currentModulePremiumFeatures, value);
			}
		}

		/// <summary>
		/// Skips the base; the back target becomes the step that opened this one.
		/// </summary>
		public override void OnNavigatedTo(string navigateFrom)
		{
			NavigateBackStepId = navigateFrom;
		}

		private void LoadPremiumFeatures(IPremiumFeatures premiumFeatures)
		{
			PremiumFeatures = premiumFeatures.GetPremiumFeatures();
		}
	}
}
