/*
 * Holds read-only fallback plan settings that are fixed once in the constructor, where a zero
 * argument stands for an unset value and is replaced by a default.
 */
namespace OfficeSuite.TagManager.PDFExtra
{
    public class FallbackPlanConfiguration
    {
        private const int InitialFreeTrialFallbackShowCountDefaultValue = 5;
        private const int FreeTrialFallbackFrequencyDefaultValue = 1;
        private const int OneOffFallbackFrequencyDefaultValue = 1;

        public FallbackPlanConfiguration(int initialFreeTrialFallbackShowCount, int freeTrialFallbackFrequency, int oneOffFallbackFrequency, bool useOldFallbackFlow)
        {
            // Only exactly zero falls back to the default, and negative values are kept as given.
            // For example, arguments (0, 3, 0, true) give show count 5, free trial frequency 3 and
            // one-off frequency 1.
            this.InitialFreeTrialFallbackShowCount = initialFreeTrialFallbackShowCount != 0 ? initialFreeTrialFallbackShowCount : InitialFreeTrialFallbackShowCountDefaultValue;
            this.FreeTrialFallbackFrequency = freeTrialFallbackFrequency != 0 ? freeTrialFallbackFrequency : FreeTrialFallbackFrequencyDefaultValue;
            this.OneOffFallbackFrequency = oneOffFallbackFrequency != 0 ? oneOffFallbackFrequency : OneOffFallbackFrequencyDefaultValue;
            // The flag is copied as given, and false gets no replacement.
            this.UseOldFallbackFlow = useOldFallbackFlow;
        }

        public int InitialFreeTrialFallbackShowCount
        {
            get;
        }

        public int FreeTrialFallbackFrequency
        {
            get;
        }

        public int OneOffFallbackFrequency
        {
            get;
        }

        public bool UseOldFallbackFlow
        {
            get;
        }
    }
}
