/*
 * Builds a TrialConfiguration from the JSON model, passing the enabled flag and the minutes value
 * through unchanged.
 */
namespace OfficeSuite.TagManager.Trial
{
    public class JsonConfigToTrialConfigConverter
    {
        public TrialConfiguration Convert(TrialJsonConfig config)
        {
            var trialConfiguration = new TrialConfiguration(
                isTrialEnabled: config.IsTrialEnabled_TrueOrFalse,
                startTrialFirstDisplay: config.StartTrialFirstDisplay_MinutesAfterStartUp);

            return trialConfiguration;
        }
    }
}
