/*
 * Supplies a fixed survey base address ending in an empty lang parameter.
 */
using System;

namespace OfficeSuite.ApplicationLauncher.ViewModels
{
    public class UWPSurveyUrl : ISurveyUrl
    {
        public Uri SurveyUrl { get; } = new Uri("https://www.surveymonkey.com/r/UWP_SURVEY_ID?lang=");
    }
}
