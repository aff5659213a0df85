/*
 * Event names for the in-use survey prompt being shown and clicked.
 */
namespace MiraLor.Utils.Analytics
{
    public static class SurveyDuringUsageEvents
    {
        public const string surveyusage_shown = "surveyusage_shown";
        public const string surveyusage_clicked = "surveyusage_clicked";
    }
}
