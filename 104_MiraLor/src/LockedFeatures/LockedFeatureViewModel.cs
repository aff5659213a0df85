/*
 * Immutable description of one locked feature for the locked-feature dialog: its id, name,
 * message, image and related feature keys, plus how the continue button reads and behaves.
 */
using Prism.Mvvm;

namespace MiraLor.LockedFeatures;

public class LockedFeatureViewModel : BindableBase
{
	public LockedFeatureViewModel(string featureId, string featureName, string featureLockedMessage,
        string imageSource, IEnumerable<string> relatedFeatures = null,
		string continueButtonText = null, bool continueOnCancel = false, bool isUltimate = false)
	{
		FeatureId = featureId;
		FeatureName = featureName;
		FeatureLockedMessage = featureLockedMessage;
		// A null related-features list becomes an empty sequence and a null continue text becomes
		// the shared ContinueButton string, so bindings get no null for either.
		RelatedFeatures = relatedFeatures ?? Enumerable.Empty<string>();
		ContinueOnCancel = continueOnCancel;
		ContinueButtonText = continueButtonText ?? QuareFen.Localization.Resources.SharedStrings.ContinueButton;
		IsUltimate = isUltimate;
		ImageSource = imageSource;
	}

	public string FeatureId { get; }

	public string FeatureName { get; }

	public string FeatureLockedMessage { get; }

	public IEnumerable<string> RelatedFeatures { get; }

	public bool ContinueOnCancel { get; }

	public string ContinueButtonText { get; }

	public string ImageSource { get; }

    public bool IsUltimate { get; }
}
