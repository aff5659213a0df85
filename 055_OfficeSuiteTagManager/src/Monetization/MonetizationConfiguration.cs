/*
 * Holds the PDF module monetization settings as a data contract whose member names are fixed by
 * the attributes, so renaming a property leaves the serialized form unchanged. Default, with 7 and
 * 2, is built anew on every access, so changing the returned object never alters later defaults.
 */
using System.Runtime.Serialization;

namespace OfficeSuite.TagManager.Monetization
{
    [DataContract(Name = "MonetizationConfiguration", Namespace = "http://quarefen.com")]
    public class MonetizationConfiguration
    {
        /// <summary>
        /// Returns the default monetization configuration.
        /// </summary>
        public static MonetizationConfiguration Default => new MonetizationConfiguration()
        {
            PdfModule_Banner_DaysBeforeRedisplay = 7,
            PdfModule_TipOldPremium_MaxCountOfViews = 2
        };

        [DataMember(Name = "PdfModule_Banner_DaysBeforeRedisplay")]
        public int PdfModule_Banner_DaysBeforeRedisplay
        {
            get;
            set;
        }

        [DataMember(Name = "PdfModule_TipOldPremium_MaxCountOfViews")]
        public int PdfModule_TipOldPremium_MaxCountOfViews
        {
            get;
            set;
        }
    }
}
