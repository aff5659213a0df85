/*
 * Locked-feature view model for one-off PDF conversion with fixed title and message keys and base
 * defaults otherwise.
 */
namespace MiraLor.LockedFeatures;

public class OneOffPdfConvertLockedFeatureViewModel : LockedFeatureViewModel
{
	public OneOffPdfConvertLockedFeatureViewModel(string featureId, string imageSource, IEnumerable<string> relatedFeatures)
		: base(featureId, "ConvertPdfPremiumFeatureDialogTitle", "OneOffConvertPdfDialogMessage",
            imageSource, relatedFeatures)
	{ }
}
