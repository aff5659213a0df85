/*
 * Holds the display data for one row of a feature comparison: a description key passed to
 * FeatureViewModel, plus an optional premium flag, info keys and keys for the free, premium and
 * ultimate columns. Each constructor fills only some of these and leaves the rest null or false.
 */
using MiraLor.Controls.Dialogs.GoPremium.Features;

namespace PDFEditorApp.Dialogs.MultiplePlans.Features
{
    class PdfExtraFeatureViewModel : FeatureViewModel
    {
        /// <summary>
        /// Only the description is set. isFree is false, IsInPremium is false, and every key
        /// property is null.
        /// </summary>
        public PdfExtraFeatureViewModel(string descriptionKey) : base(descriptionKey, false)
        {
            
        }

        public PdfExtraFeatureViewModel(string descriptionKey, bool isFree, bool isInPremium, IReadOnlyCollection<string> infoKeys) : base(descriptionKey, isFree)
        {
            IsInPremium = isInPremium;
            InfoKeys = infoKeys;
        }
        
        /// <summary>
        /// Chains to the four-argument constructor with null InfoKeys, then adds the three column
        /// keys.
        /// </summary>
        public PdfExtraFeatureViewModel(string descriptionKey, bool isFree, bool isInPremium, string freeColumnKey, string premiumColumnKey, string ultimateColumnKey) : this(descriptionKey, isFree, isInPremium, null)
        {
            FreeColumnKey = freeColumnKey;
            PremiumColumnKey = premiumColumnKey;
            UltimateColumnKey = ultimateColumnKey;
        }

        public string FreeColumnKey { get; }

        public string PremiumColumnKey { get; }
        
        public string UltimateColumnKey { get; }
        
        public bool IsInPremium { get; }
        
        public IReadOnlyCollection<string> InfoKeys { get; }
    }
}
