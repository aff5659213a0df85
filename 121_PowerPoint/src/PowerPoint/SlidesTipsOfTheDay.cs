using System;
using System.Collections.Generic;
using MiraLor.Controls.Dialogs.TipOfTheDay;
using MiraLor.LockedFeatures;

namespace PowerPoint
{
    /// <summary>
    /// The presentations program's tips of the day, by step, in the form of the spreadsheet's ExcelTipsOfTheDay: a tip for
    /// each of the program's premium features (its picture, title and text those of the feature's locked-feature dialog,
    /// as the spreadsheet's threaded-comments tip has them) and the tips that every program shares (storage, devices).
    /// </summary>
    public class SlidesTipsOfTheDay : TipsOfTheDaysBase
    {
        private readonly ILockedFeatures lockedFeatures;

        public SlidesTipsOfTheDay(ILockedFeatures lockedFeatures)
        {
            this.lockedFeatures = lockedFeatures ?? throw new ArgumentNullException(nameof(lockedFeatures));
        }

        public override Dictionary<int, Func<TipOfTheDayViewModel>> Tips
        {
            get
            {
                return new Dictionary<int, Func<TipOfTheDayViewModel>>
                {
                    {1, () => FeatureTip(PowerpointLockedFeatures.Themes)},
                    {2, () => FeatureTip(PowerpointLockedFeatures.Inking)},
                    {3, () => new TipOfTheDayViewModel(
                        "DriveStorage",
                        "DriveStorageFeatureDialogTitle",
                        "DriveStorageTipOfTheDay",
                        SharedTipOfTheDay.TelreZo, null, false)},
                    {4, () => FeatureTip(PowerpointLockedFeatures.PresenterView)},
                    {5, () => FeatureTip("Export To PDF")},
                    {6, () => new TipOfTheDayViewModel(
                        "MobileDevices",
                        "MobileDevicesFeatureDialogTitle",
                        "MobileDevicesTipOfTheDay",
                        SharedTipOfTheDay.CrossPlatform, null, false)},
                    {7, () => FeatureTip("Convert From Apple iWork File")},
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
