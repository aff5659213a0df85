/*
 * Gathers the WPF tag manager sections into one data contract object that implements
 * ITagManagerConfiguration. Each section is an independent settable property, and every one is
 * marked IsRequired = false, so reading serialized data that lacks a section leaves that property
 * null instead of failing.
 */
using System.Runtime.Serialization;





namespace OfficeSuite.TagManager
{
    /// <summary>
    /// Describes the configuration that is available for WPF product.
    /// </summary>
    [DataContract(Name = "TagManagerConfiguration", Namespace = "http://quarefen.com")]
    public class WpfTagManagerConfiguration : ITagManagerConfiguration
    {

        /// <summary>
        /// The Name strings, not the property names, set the serialized element names, so renaming
        /// a property is harmless, but changing a Name stops data written earlier from filling that
        /// member.
        /// </summary>
        [DataMember(Name = "GoPremiumConfiguration", IsRequired = false)]
        public GoPremium.GoPremiumConfiguration GoPremiumConfiguration
        {
            get;
            set;
        }

        [DataMember(Name = "TrialConfiguration", IsRequired = false)]
        public Trial.TrialConfiguration TrialConfiguration
        {
            get;
            set;
        }

        /// <summary>
        /// The three promo slots share one type and differ only by member name, so each must keep
        /// its own Name for its data to land in the right slot.
        /// </summary>
        [DataMember(Name = "PersonalPromo1Configuration", IsRequired = false)]
        public PersonalPromo.PersonalPromoConfiguration PersonalPromo1Configuration
        {
            get;
            set;
        }

        [DataMember(Name = "PersonalPromo2Configuration", IsRequired = false)]
        public PersonalPromo.PersonalPromoConfiguration PersonalPromo2Configuration
        {
            get;
            set;
        }

        [DataMember(Name = "PersonalPromo3Configuration", IsRequired = false)]
        public PersonalPromo.PersonalPromoConfiguration PersonalPromo3Configuration
        {
            get;
            set;
        }

        [DataMember(Name = "MonetizationConfiguration", IsRequired = false)]
        public Monetization.MonetizationConfiguration MonetizationConfiguration
        {
            get;
            set;
        }

        [DataMember(Name = "RateProductConfiguration", IsRequired = false)]
        public RateProduct.RateProductConfiguration RateProductConfiguration
        {
            get;
            set;
        }

        /// <summary>
        /// WinBack.WinBackConfiguration resolves to the type in the TagManager.WinBack namespace,
        /// not to the PDFExtra.WinBack class of the same name.
        /// </summary>
        [DataMember(Name = "WinBackConfiguration", IsRequired = false)]
        public WinBack.WinBackConfiguration WinBackConfiguration
        {
            get;
            set;
        }
        
        [DataMember(Name = "StartupLoginConfiguration", IsRequired = false)]
        public StartupLogin.StartupLoginConfiguration StartupLoginConfiguration
        {
            get;
            set;
        }

        [DataMember(Name = "MailTranslationsConfiguration", IsRequired = false)]
        public Mail.MailTranslationsConfiguration MailTranslationsConfiguration
        {
            get;
            set;
        }

        [DataMember(Name = "AutoSaveConfiguration", IsRequired = false)]
        public Collaboration.AutoSaveConfiguration AutoSaveConfiguration
        {
            get;
            set;
        }

        [DataMember(Name = "GoogleAnalyticsConfiguration", IsRequired = false)]
        public GoogleAnalytics.GoogleAnalyticsConfiguration GoogleAnalyticsConfiguration
        {
            get;
            set;
        }

    }
}
