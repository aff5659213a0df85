using System.Collections.Generic;
using System.Linq;
using MiraLor.Controls.Dialogs.OneStep;

namespace MiraLor.Controls.Dialogs.GoPremium.Features
{
    /// <summary>
    /// One row of a premium feature list: the localization key of its text, whether the free
    /// edition has it, and for the plan columns the account-service feature keys that include it
    /// and how the row is shown.
    /// </summary>
    public class FeatureViewModel
    {
        /// <summary>
        /// A row shown as included or not, with no account-service feature key.
        /// </summary>
        public FeatureViewModel(string descriptionKey, bool isFree)
            : this(descriptionKey, isFree, Enumerable.Empty<string>(), OneStepFeatureType.Image)
        {
        }

        public FeatureViewModel(string descriptionKey, bool isFree, IEnumerable<string> mscFeatures, OneStepFeatureType featureType)
        {
            DescriptionKey = descriptionKey;
            IsFree = isFree;
            MSCFeatures = mscFeatures;
            FeatureType = featureType;
        }

        public string DescriptionKey { get; }

        public bool IsFree { get; }

        public IEnumerable<string> MSCFeatures { get; }

        public OneStepFeatureType FeatureType { get; }
    }
}
