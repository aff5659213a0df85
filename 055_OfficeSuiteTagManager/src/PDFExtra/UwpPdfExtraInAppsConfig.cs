/*
 * Holds the four in-app product identifiers for the UWP PDF Extra app as a data contract, with
 * each member's serialized name pinned by its attribute.
 */
using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.PDFExtra
{
    [DataContract(Name = "UwpPdfExtraInAppsConfig", Namespace = "http://quarefen.com")]
    public class UwpPdfExtraInAppsConfig
    {
        /// <summary>
        /// Builds a new instance filled with built-in identifiers on every access, so changing a
        /// property of the returned object never affects what later calls get.
        /// </summary>
        public static UwpPdfExtraInAppsConfig Default => new()
        {
            PersonalInApp = "com.quarefen.pdfextra.uwp.personal-noconvert.49.99.7trial.yearly",
            TeamInApp = "com.quarefen.pdfextra.windows.2022.team.7d.yearly.trial",
            OneOffInApp = "com.quarefen.pdfextra.uwp.pdf-extra-windows-one-off-2024.99.99.notrial.oneoff",
            UltimateInApp = "com.quarefen.pdfextra.uwp.personal-ultimate.79.99.7trial.yearly",
        };

        /// <summary>
        /// The identifier strings are stored as given, and nothing here checks their format or
        /// whether they are empty.
        /// </summary>
        [DataMember(Name = "PersonalInApp")]
        public string PersonalInApp
        {
            get;
            set;
        }

        [DataMember(Name = "TeamInApp")]
        public string TeamInApp
        {
            get;
            set;
        }

        [DataMember(Name = "OneOffInApp")]
        public string OneOffInApp
        {
            get;
            set;
        }

        [DataMember(Name = "UltimateInApp")]
        public string UltimateInApp
        {
            get;
            set;
        }
    }
}
