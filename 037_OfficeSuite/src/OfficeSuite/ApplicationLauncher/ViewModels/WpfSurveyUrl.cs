/*
 * Supplies a fixed survey base address ending in an empty lang parameter.
 */
using System;

namespace OfficeSuite.ApplicationLauncher.ViewModels
{
    public class WpfSurveyUrl : ISurveyUrl
    {
        public Uri SurveyUrl { get; } = new Uri("https://www.surveymonkey.com/r/WPF_SURVEY_ID?lang=");
    }
}
