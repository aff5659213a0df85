using System.Windows;
using MiraLor.Utils;

namespace MiraLor.Controls.SurveyDuringUsage
{
    /// <summary>
    /// Decides whether the usage survey is shown and gives the survey links.
    /// </summary>
    public interface ISurveyDuringUsageDisplayManager
    {
        /// <summary>
        /// Determines if it is required to show the survey. The determinition is done based on the conditions, and the
        /// timers that were stored for the current user.
        /// </summary>
        /// <returns>
        /// <see langword="true"/> if it is required to show the survey, otherwise false.
        /// </returns>
        bool ShouldShowSurvey(out string premiumLink, out string freeLink);

        /// <summary>
        /// Saves the counters and dates that ShouldShowSurvey works from.
        /// </summary>
        void UpdateSettings();
    }
}
