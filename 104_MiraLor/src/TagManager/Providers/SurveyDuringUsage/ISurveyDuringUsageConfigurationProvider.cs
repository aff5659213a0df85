/*
 * Contract returning the configuration for surveys shown during usage.
 */
using OfficeSuite.TagManager.SurveyDuringUsage;

namespace MiraLor.TagManager.Providers.SurveyDuringUsage;

public interface ISurveyDuringUsageConfigurationProvider
{
    SurveyDuringUsageConfiguration GetSurveyDuringUsageConfig();
}
