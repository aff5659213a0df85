using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;

namespace MiraLor.Controls.Dialogs.TipOfTheDay
{
    /// <summary>
    /// One tip of the day: its picture, the resource keys of its title and text, the premium
    /// feature it points at (its Id) with the features related to it, and whether that feature
    /// belongs to the ultimate plan, as LockedFeatureViewModel describes a locked feature.
    /// </summary>
    public class TipOfTheDayViewModel : BindableBase
    {
        public TipOfTheDayViewModel(string imageName, string titleKey, string textKey, string id,
            IEnumerable<string> relatedFeatures, bool isUltimate = false)
        {
            ImageName = imageName;
            TitleKey = titleKey;
            TextKey = textKey;
            Id = id;
            RelatedFeatures = relatedFeatures ?? Enumerable.Empty<string>();
            IsUltimate = isUltimate;
        }

        public string ImageName { get; }

        public string TitleKey { get; }

        public string TextKey { get; }

        /// <summary>The feature the tip points at, as the analytics and the upgrade flow name it.</summary>
        public string Id { get; }

        public IEnumerable<string> RelatedFeatures { get; }

        public bool IsUltimate { get; }
    }
}
