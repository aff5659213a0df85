/*
 * Data contract holding four upgrade URLs, split into module and non-module pairs, each with a
 * regular and a one-off variant. It is filled either by the Default preset or by
 * JsonConfigToURLsConfigurationConverter after a download.
 */
using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.URLs
{
    [DataContract(Name = "URLsConfiguration", Namespace = "http://quarefen.com")]
    public class URLsConfiguration
    {
        /// <summary>
        /// Returns a new object on each read. Within each pair the one-off URL matches the regular
        /// one, and the non-module pair uses http rather than https.
        /// </summary>
        public static URLsConfiguration Default
        {
            get
            {
                return new URLsConfiguration
                {        
                    PDFExtraModuleUpgrade = "https://www.suite.example/plans",
                    PDFExtraModuleOneOffUpgrade = "https://www.suite.example/plans",

                    PDFExtraUpgrade = "http://pdfeditor.example/plans",
                    PDFExtraOneOffUpgrade = "http://pdfeditor.example/plans",
                };
            }
        }

        [DataMember(Name = "PDFExtraModuleUpgrade")]
        public string PDFExtraModuleUpgrade
        {
            get;
            set;
        }

        [DataMember(Name = "PDFExtraModuleOneOffUpgrade")]
        public string PDFExtraModuleOneOffUpgrade
        {
            get;
            set;
        }

        [DataMember(Name = "PDFExtraUpgrade")]
        public string PDFExtraUpgrade
        {
            get;
            set;
        }

        [DataMember(Name = "PDFExtraOneOffUpgrade")]
        public string PDFExtraOneOffUpgrade
        {
            get;
            set;
        }
    }
}
