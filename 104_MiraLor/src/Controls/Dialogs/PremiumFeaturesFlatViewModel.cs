/*
 * Premium-features wizard step that merges every group's feature lines into one flat list and
 * drops the group titles.
 */
using System.Collections.Generic;
using System.Linq;

namespace MiraLor.Controls.Dialogs
{
	public class PremiumFeaturesFlatViewModel : TrialStepViewModel
	{
		public PremiumFeaturesFlatViewModel(IStepTransition stepTransition, string defaultNavigateBackStep, IPremiumFeatures premiumFeatures) 
			: base(stepTransition, defaultNavigateBackStep)
		{
			// Loaded once at construction, so later changes in the source are not picked up.
			LoadPremiumFeatures(premiumFeatures);
		}

		public override string Id { get { return "PremiumFeatures"; } }

		public List<string> PremiumFeatures { get; private set; }

		/// <summary>
		/// Does not call the base; it only sets the back target to whichever step opened this one.
		/// </summary>
		public override void OnNavigatedTo(string navigateFrom)
		{
			NavigateBackStepId = navigateFrom;
		}

		private void LoadPremiumFeatures(IPremiumFeatures premiumFeatures)
		{
			// Throws if any group's Features is null, since SelectMany needs each inner sequence.
			PremiumFeatures = premiumFeatures.GetPremiumFeatures()
				.SelectMany(e => e.Features)
				.ToList();
		}
	}
}
