/*
 * Extends the shared feature row with the module it belongs to and a list of info text keys, so
 * one-step dialog rows carry more than the base description key, free flag, feature keys and type.
 */
using MiraLor.Controls.Dialogs.GoPremium.Features;
using OfficeSuite.Localization;
using System.Collections.Generic;

namespace MiraLor.Controls.Dialogs.OneStep
{
    public class OneStepFeatureViewModel : FeatureViewModel
    {
        /// <summary>
        /// Always passes false as the free flag; use the other constructor to mark a row free.
        /// </summary>
        public OneStepFeatureViewModel(string descriptionKey, IEnumerable<string> mscFeatures, OneStepFeatureType featureType, Module module, IReadOnlyCollection<string> infoKeys)
            : base(descriptionKey, false, mscFeatures, featureType)
        {
            Module = module;
            InfoKeys = infoKeys;
        }

        public OneStepFeatureViewModel(string descriptionKey, bool isFree, IEnumerable<string> mscFeatures, OneStepFeatureType featureType, Module module, IReadOnlyCollection<string> infoKeys)
            : base(descriptionKey, isFree, mscFeatures, featureType)
        {
            Module = module;
            InfoKeys = infoKeys;
        }

        public Module Module { get; }

        public IReadOnlyCollection<string> InfoKeys { get; }
    }
}
