using System.Collections.Generic;

namespace OfficeSuite.TagManager.WinBack
{
    /// <summary>
    /// Severity keys; they are presumably matched against keys of the Severities dictionary, so
    /// changing a value breaks matching with payload data.
    /// </summary>
    public class WinBackConstants
    {
        /// <summary>
        /// When the win back feature is displayed on start, List initial test, pdf editing or etc., a certain severity is asigned. 
        /// Currently, higher severity win backs are skipping lower severity win backs. 
        /// The order of the win backs depends on the chosen severity and order in which the severity was chosen.
        /// </summary>
        public const string HighSeverity = "high";
        /// <summary>
        /// When the win back feature is displayed on start, List initial test, pdf editing or etc., a certain severity is asigned. 
        /// Currently, higher severity win backs are skipping lower severity win backs. 
        /// The order of the win backs depends on the chosen severity and order in which the severity was chosen.
        /// </summary>
        public const string NormalSeverity = "normal";
        /// <summary>
        /// When the win back feature is displayed on start, List initial test, pdf editing or etc., a certain severity is asigned. 
        /// Currently, higher severity win backs are skipping lower severity win backs. 
        /// The order of the win backs depends on the chosen severity and order in which the severity was chosen.
        /// </summary>
        public const string LowSeverity = "low";
    }
}
