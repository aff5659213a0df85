using System;
using System.Collections.Generic;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.LockedFeatures;

namespace WordApp
{
    /// <summary>
    /// The word processor's tips of the day, by step, in the form of the spreadsheet's ExcelTipsOfTheDay: a tip for each
    /// of the program's premium features (its picture, title and text those of the feature's locked-feature dialog, as
    /// the spreadsheet's threaded-comments tip has them) and the tips that every program shares (storage, devices).
    /// </summary>
    public class WordTipsOfTheDay : TipsOfTheDaysBase
    {
        private readonly ILockedFeatures lockedFeatures;

        public WordTipsOfTheDay(ILockedFeatures lockedFeatures)
        {
            this.lockedFeatures = lockedFeatures ?? throw new ArgumentNullException(nameof(lockedFeatures));
        }

        public override Dictionary<int, Func<TipOfTheDayViewModel>> Tips
        {
            get
            {
                return new Dictionary<int, Func<TipOfTheDayViewModel>>
                {
                    {1, () => FeatureTip("Threaded Comment")},
                    {2, () => FeatureTip("Protect Document")},
                    {3, () => new TipOfTheDayViewModel(
                        "DriveStorage",
                        "DriveStorageFeatureDialogTitle",
                        "DriveStorageTipOfTheDay",
                        SharedTipOfTheDay.TelreZo, null, false)},
                    {4, () => FeatureTip("Export To PDF")},
                    {5, () => new TipOfTheDayViewModel(
                        "MobileDevices",
                        "MobileDevicesFeatureDialogTitle",
                        "MobileDevicesTipOfTheDay",
                        SharedTipOfTheDay.CrossPlatform, null, false)},
                    {6, () => FeatureTip("Print")},
                };
            }
        }

        private TipOfTheDayViewModel FeatureTip(string featureId)
        {
            lockedFeatures.TryGetFeature(featureId, out LockedFeatureViewModel feature);
            return new TipOfTheDayViewModel(feature.ImageSource, feature.FeatureName, feature.FeatureLockedMessage, featureId, feature.RelatedFeatures, feature.IsUltimate);
        }
    }
}
