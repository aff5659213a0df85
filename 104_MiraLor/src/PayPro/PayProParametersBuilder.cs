/*
 * Adds PayPro-specific parameters to the shared parameter builder. It overrides both
 * AppendParameter forms so that every name passing through them gets an "x-" prefix, which means
 * the four constants here reach the URL as x-track, x-application, x-stage and x-ga.
 */
using MiraLor.OfficeSuiteUrl;

namespace MiraLor.PayPro
{
    public class PayProParametersBuilder : ParametersBuilder
    {
        private const string ParamTrack = "track";
        private const string ParamAppId = "application";
        private const string ParamStage = "stage";
        private const string ParamGA = "ga";

        public void AppendTrack(string guid)
        {
            this.AppendParameter(ParamTrack, guid);
        }

        public void AppendAppId(string appId)
        {
            this.AppendParameter(ParamAppId, appId);
        }

        public void AppendStage(string stage)
        {
            this.AppendParameter(ParamStage, stage);
        }

        public void AppendGA(string ga)
        {
            this.AppendParameter(ParamGA, ga);
        }

        protected override void AppendParameter(string paramName, string paramValue)
        {
            // The prefix is added here rather than in the constants, so a name given as "track" is
            // written as "x-track".
            paramName = $"x-{paramName}";

            base.AppendParameter(paramName, paramValue);
        }

        protected override void AppendParameter(string paramName)
        {
            paramName = $"x-{paramName}";

            base.AppendParameter(paramName);
        }
    }
}
