/*
 * Implements the survey display contract with surveys switched off: ShouldShowSurvey always
 * returns false with empty links, and UpdateSettings does nothing.
 */
namespace MiraLor.Controls.SurveyDuringUsage
{
    public class DisabledSurveyDuringUsageDisplayManager : ISurveyDuringUsageDisplayManager
    {
        public bool ShouldShowSurvey(out string premiumLink, out string freeLink)
        {
            premiumLink = string.Empty;
            freeLink = string.Empty;

            return false;
        }

        public void UpdateSettings()
        {
        }
    }
}
