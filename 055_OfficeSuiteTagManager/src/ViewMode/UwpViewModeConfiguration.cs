/*
 * Adds a serialized InApp product id to the base view-mode configuration.
 */
using OfficeSuite.TagManager.ABTest;
using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.ViewMode
{
    [DataContract(Name = "ViewModeConfiguration", Namespace = "http://quarefen.com")]
    public class UwpViewModeConfiguration : ViewModeConfiguration
    {
        /// <summary>
        /// Builds a new instance on each access, so callers can change it without affecting others;
        /// it starts with view mode off, no test group and a trial product id.
        /// </summary>
        public static UwpViewModeConfiguration Default
        {
            get
            {
                return new UwpViewModeConfiguration()
                {
                    IsViewModeEnabled = false,
                    AbTestGroup = string.Empty,
                    InApp = "com.quarefen.officesuite.windows.2022.7d.yearly.trial",
                };
            }
        }

        [DataMember(Name = "InApp")]
        public string InApp { get; set; }
    }
}
