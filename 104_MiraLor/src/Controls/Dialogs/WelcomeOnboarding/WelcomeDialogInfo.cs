/*
 * Immutable welcome dialog data: a title, an image source string and paid features, all set once
 * in the constructor. The feature sequence is kept as the passed reference, not enumerated or
 * copied.
 */
using System.Collections.Generic;

namespace MiraLor.Controls.Dialogs.WelcomeOnboarding
{
    public class WelcomeDialogInfo
    {
        public WelcomeDialogInfo(string title, string imageSource, IEnumerable<PaidFeature> paidFeatures)
        {
            Title = title;
            ImageSource = imageSource;
            PaidFeatures = paidFeatures;
        }

        public string Title { get; }

        public string ImageSource { get; }

        public IEnumerable<PaidFeature> PaidFeatures { get; }
    }
}
