/*
 * Accumulates a URL query string of key=value pairs in a single StringBuilder, one pair per Append
 * call, in call order. Each public Append method picks a fixed key, may escape or reformat its
 * value, and hands both to AppendParameter. AppendParameter is the only writer to the builder and
 * puts '&' before every entry but the first. Nothing is ever removed or replaced, so calling an
 * Append method twice writes its key twice. Build returns the text so far without a leading '?',
 * so joining it to a base URL is left to the caller, for example through UrlBuilder.
 */
using System.Collections.Generic;
using System.Text;

namespace MiraLor.OfficeSuiteUrl
{
    public class ParametersBuilder
    {
        /// <summary>
        /// Written between entries, never before the first one; see ShouldAddDelimiter.
        /// </summary>
        private const string Delimiter = "&";

        /// <summary>
        /// Query keys, written verbatim and never escaped, so the brackets in the tracking keys
        /// reach the output as they stand. ParamProduct and ParamWpfProduct hold the same key, so
        /// AppendProduct and AppendWpfProduct both produce product=.
        /// </summary>
        private const string ParamModel = "model";
        private const string ParamManufacturer = "manufacturer";
        private const string ParamVersionName = "version_name";
        private const string ParamVersion = "version";
        private const string ParamChannel = "channel";
        private const string ParamTriggeredBy = "source";
        private const string ParamDaysCountFromFirstStartup = "num_day";
        private const string ParamProduct = "product";
        private const string ParamExchangeCode = "xchange";
        private const string ParamAccountId = "aid";
        private const string ParamRedirecti = "redirect";
        private const string ParamOneOffEdition = "edition";
        private const string ParamWindowsBuildNumber = "winVersion";
        private const string ParamBinaryVersion = "binaryVersion";
        private const string ParamLang = "lang";
        private const string ParamLanguage = "language";
        private const string ParamCountry = "country";
        private const string ParamAppLang = "app_lang";
        private const string ParamHash = "hash";
        private const string ParamPid = "pid";
        private const string ParamDevice = "device";
        private const string ParamReferrer = "referrer";
        private const string ParamFbp = "tracking[_fbp]";
        private const string ParamFbc = "tracking[fbclid]";
        private const string ParamUcc = "ucc";
        private const string ParamAwc = "awc";
        private const string ParamWpfProduct = "product";
        private const string ParamUtm_source = "utm_source";
        private const string ParamUtm_medium = "utm_medium";
        private const string ParamUtm_campaign = "utm_campaign";
        private const string ParamUtm_term = "utm_term";
        private const string ParamActivationKey = "activationkey";
        private const string ParamDiscountCode = "discountCode";
        private const string ParamTrial = "trial";
        private const string ParamDeviceId = "deviceId";
        private const string ParamInstallerId = "iid";
        private const string ParamAbTestGroup = "abTestGroup";
        private const string ParamTimeZoneOffset = "timeZoneOffset";
        private const string ParamApp = "app";
        private const string ParamDecodeCurrencySign = "decodeCurrencySign";
        private const string ParamInAppId = "inAppId";
        private const string ParamInAppIds = "inAppIds";
        private const string ParamInApp = "inApp";
        private const string ParamAdditionalInfo = "additionalInfo";
        private const string ParamFlow = "flow";
        private const string ParamOS = "os";
        private const string ParamOSVersion = "os_version";
        private const string ParamOSType = "os_system_type";
        private const string ParamDeviceForm = "device_form";
        private const string ParamScreenResolution = "screen_resolution";
        private const string ParamAnalyticsId = "tracking[_ga]";
        private const string BetaChannelUser = "isBetaChannelUser";
        private const string ParamSubscriptionId = "subscriptionId";
        private const string ParamRegion = "region";
        private const string ParamRegionalFormat = "regionalFormat";
        private const string ParamSurveyUsageUserPseudoId = "user_pseudo_id";
        private const string ParamSurveyUsageApplicationId = "application_id";
        private const string ParamSurveyUsageAccountId = "account_id";
        private const string ParamSurveyUsageDeviceId = "device_id";
        private const string ParamPushtkn = "pushtkn"; 
        private const string ParamAccount = "account"; 
        private const string ParamToken = "tkn"; 
        private const string ParamClientVersion = "clv"; 
        private const string ParamCartVersion = "cartVersion";
        private const string AnalyticsProperty = "analyticsProperty";
        private const string ProtocolName = "protocol_name";
        private const string ParamScreen = "screen_name";
        private const string ParamQuantity = "quantity";
        private const string ParamAddOns = "addOns";
        private const string ParamAddOnsSelected = "addOnsSelected";
        private const string ParamIgnoreDiscounts = "ignoreDiscounts";
        /// <summary>
        /// A value rather than a key: AppendIgnoreGlobalDiscounts writes it as
        /// ignoreDiscounts=global.
        /// </summary>
        private const string IgnoreGlobalDiscounts = "global";

        /// <summary>
        /// The only state. It grows with each Append and is never cleared, so one instance builds
        /// one query. Build can be called repeatedly, and later appends extend the same text.
        /// </summary>
        private StringBuilder stringBuilder = new StringBuilder();

        /// <summary>
        /// True once anything has been written, so the first entry gets no '&amp;'. A null builder
        /// would give null &gt; 0, which is false.
        /// </summary>
        private bool ShouldAddDelimiter => stringBuilder?.Length > 0;

        /// <summary>
        /// Returns the text so far, e.g. "model=X&amp;os=win", without a '?' prefix and without
        /// resetting the builder.
        /// </summary>
        public string Build()
        {
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Escapes the value with Uri.EscapeDataString, so a space becomes %20 and '&amp;' becomes
        /// %26. A null argument throws ArgumentNullException from that call, and the same holds for
        /// every method here that escapes its argument.
        /// </summary>
        public void AppendModel(string model)
        {
            AppendParameter(ParamModel, System.Uri.EscapeDataString(model));
        }
        /// <summary>
        /// Unlike most of its neighbours, this writes the value as passed, without escaping.
        /// </summary>
        public void AppendTrial(string isTrialAvailable)
        {
            AppendParameter(ParamTrial, isTrialAvailable);
        }

        public void AppendDevice(string device)
        {
            AppendParameter(ParamDevice, System.Uri.EscapeDataString(device));
        }

        public void AppendManufacturer(string manufacturer)
        {
            AppendParameter(ParamManufacturer, System.Uri.EscapeDataString(manufacturer));
        }

        public void AppendReferrer(string referrer)
        {
            AppendParameter(ParamReferrer, System.Uri.EscapeDataString(referrer));
        }

        public void AppendFbp(string fbp)
        {
            AppendParameter(ParamFbp, System.Uri.EscapeDataString(fbp));
        }

        public void AppendFbc(string fbc)
        {
            AppendParameter(ParamFbc, System.Uri.EscapeDataString(fbc));
        }
        public void AppendAwc(string awc)
        {
            AppendParameter(ParamAwc, System.Uri.EscapeDataString(awc));
        }

        public void AppendUcc(string ucc)
        {
            AppendParameter(ParamUcc, System.Uri.EscapeDataString(ucc));
        }

        public void AppendVersionName(string version_name)
        {
            AppendParameter(ParamVersionName, System.Uri.EscapeDataString(version_name));
        }

        public void AppendVersion(string version)
        {
            AppendParameter(ParamVersion, System.Uri.EscapeDataString(version));
        }

        public void AppendChannel(string channel)
        {
            AppendParameter(ParamChannel, System.Uri.EscapeDataString(channel));
        }

        public void AppendWpfProduct(string product)
        {
            AppendParameter(ParamWpfProduct, System.Uri.EscapeDataString(product));
        }

        public void AppendTriggeredBy(string triggeredBy)
        {
            AppendParameter(ParamTriggeredBy, System.Uri.EscapeDataString(triggeredBy));
        }

        /// <summary>
        /// The OS, OS version, analytics, device form and resolution values are written unescaped,
        /// so callers must pass text that is already valid inside a query.
        /// </summary>
        public void AppendOS(string os)
        {
            AppendParameter(ParamOS, os);
        }

        public void AppendOSVersion(string osVersion)
        {
            AppendParameter(ParamOSVersion, osVersion);
        }

        /// <summary>
        /// Maps the flag to text: true gives os_system_type=64-bit, false gives
        /// os_system_type=32-bit.
        /// </summary>
        public void AppendOSSystemType(bool is64BitOs)
        {
            var value = is64BitOs ? "64-bit" : "32-bit";
            AppendParameter(ParamOSType, value);
        }
        public void AppendAnalyticsId(string analyticsId)
        {
            AppendParameter(ParamAnalyticsId, analyticsId);
        }
        
        public void AppendAnalyticsProperty(string analyticsProperty)
        {
            AppendParameter(AnalyticsProperty, analyticsProperty);
        }

        public void AppendDeviceForm(string deviceForm)
        {
            AppendParameter(ParamDeviceForm, deviceForm);
        }

        public void AppendScreenResolution(string resolution)
        {
            AppendParameter(ParamScreenResolution, resolution);
        }

        /// <summary>
        /// The int is turned into text with the current culture and then escaped; for 7 the result
        /// is num_day=7.
        /// </summary>
        public void AppendDaysCountFromFirstStartup(int daysCountFromFirstStartup)
        {
            AppendParameter(ParamDaysCountFromFirstStartup, System.Uri.EscapeDataString(daysCountFromFirstStartup.ToString()));
        }

        public void AppendProduct(string product)
        {
            AppendParameter(ParamProduct, System.Uri.EscapeDataString(product));
        }

        /// <summary>
        /// From here to AppendLanguage values are written as passed. A redirect URL containing
        /// '&amp;' or '=' must therefore arrive already escaped to stay a single value.
        /// </summary>
        public void AppendExchangeCode(string code)
        {
            AppendParameter(ParamExchangeCode, code);
        }

        public void AppendAccountId(string accountId)
        {
            AppendParameter(ParamAccountId, accountId);
        }

        public void AppendRedirect(string redirectUrl)
        {
            AppendParameter(ParamRedirecti, redirectUrl);
        }

        public void AppendOneOffEdition(string edition)
        {
            AppendParameter(ParamOneOffEdition, edition);
        }

        public void AppendWidowsBuildNumber(string buildNumber)
        {
            AppendParameter(ParamWindowsBuildNumber, buildNumber);
        }

        public void AppendBinaryVersion(string binaryVersion)
        {
            AppendParameter(ParamBinaryVersion, binaryVersion);
        }

        public void AppendLanguage(string language)
        {
            AppendParameter(ParamLang, language);
        }

        /// <summary>
        /// Null becomes an empty string before escaping. The key is still written, as language=
        /// with no value, instead of throwing.
        /// </summary>
        public void AppendQuickInvoiceLanguage(string languageCode)
        {
            AppendParameter(ParamLanguage, System.Uri.EscapeDataString(languageCode ?? string.Empty));
        }

        /// <summary>
        /// Skips the pair entirely for null, empty or whitespace-only codes, so no empty country=
        /// appears.
        /// </summary>
        public void AppendCountry(string countryCode)
        {
            if (!string.IsNullOrWhiteSpace(countryCode))
            {
                AppendParameter(ParamCountry, System.Uri.EscapeDataString(countryCode));
            }
        }

        /// <summary>
        /// Null or empty input writes nothing. Otherwise "EN-US" becomes app_lang=en-us, lowered
        /// with invariant rules so the result does not depend on the machine's culture.
        /// </summary>
        public void AppendAppLanguage(string language)
        {
            // The web against which this parameter is used must accept this code in lower case.
            if (!string.IsNullOrEmpty(language))
            {
                AppendParameter(ParamAppLang, language.ToLowerInvariant());
            }
        }

        public void AppendHash(string hash)
        {
            AppendParameter(ParamHash, hash);
        }

        public void AppendProductId(string productId)
        {
            AppendParameter(ParamPid, productId);
        }

        /// <summary>
        /// The four UTM methods escape their values, so a campaign of "spring sale" becomes
        /// utm_campaign=spring%20sale.
        /// </summary>
        public void AppendUtm_source(string utm_source)
        {
            AppendParameter(ParamUtm_source, System.Uri.EscapeDataString(utm_source));
        }


        public void AppendUtm_medium(string utm_medium)
        {
            AppendParameter(ParamUtm_medium, System.Uri.EscapeDataString(utm_medium));
        }


        public void AppendUtm_campaign(string utm_campaign)
        {
            AppendParameter(ParamUtm_campaign, System.Uri.EscapeDataString(utm_campaign));
        }


        public void AppendUtm_term(string utm_term)
        {
            AppendParameter(ParamUtm_term, System.Uri.EscapeDataString(utm_term));
        }

        public void AppendActivationKey(string activationKey)
        {
            AppendParameter(ParamActivationKey, System.Uri.EscapeDataString(activationKey));
        }
        public void AppendDiscountCode(string discountCode)
        {
            AppendParameter(ParamDiscountCode, discountCode);
        }

        /// <summary>
        /// Takes no argument and always writes the fixed pair ignoreDiscounts=global.
        /// </summary>
        public void AppendIgnoreGlobalDiscounts()
        {
            AppendParameter(ParamIgnoreDiscounts, IgnoreGlobalDiscounts);
        }

        public void AppendDeviceId(string devideId)
        {
            AppendParameter(ParamDeviceId, devideId);
        }
        public void AppendInstallerId(string installerId)
        {
            AppendParameter(ParamInstallerId, installerId);
        }
        public void AppendAbTestGroup(string abTestGroup)
        {
            AppendParameter(ParamAbTestGroup, System.Uri.EscapeDataString(abTestGroup));
        }
        /// <summary>
        /// For an offset of -3.5 the pair is timeZoneOffset=-3.5.
        /// </summary>
        public void AppendTimeZoneOffset(double offset)
        {
            // ToString uses the invariant culture, so a fraction is always written with a dot
            // ("5.5", never "5,5") whatever the machine.
            AppendParameter(ParamTimeZoneOffset, offset.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public void AppendInAppId(string inApp)
        {
            AppendParameter(ParamInAppId, inApp);
        }

        public void AppendApp(string appId)
        {
            AppendParameter(ParamApp, appId);
        }

        /// <summary>
        /// This flag method, AppendInApp and AppendAdditionalInfo write the value 1;
        /// AppendBetaChannelUser writes true instead.
        /// </summary>
        public void AppendDecodeCurrencySign()
        {
            AppendParameter(ParamDecodeCurrencySign, "1");
        }

        /// <summary>
        /// Joins the ids with commas and no escaping: ["a","b"] gives inAppIds=a,b and an empty
        /// sequence gives inAppIds=. A null sequence throws ArgumentNullException from string.Join.
        /// </summary>
        public void AppendInAppIds(IEnumerable<string> inApps)
        {
            AppendParameter(ParamInAppIds, string.Join(",", inApps));
        }

        /// <summary>
        /// Uses the same joining as AppendInAppIds, so an empty list still writes addOns= rather
        /// than leaving the key out.
        /// </summary>
        public void AppendAddOns(IEnumerable<string> addOns)
        {
            AppendParameter(ParamAddOns, string.Join(",", addOns));
        }
        
        /// <summary>
        /// Writes under addOnsSelected, a key separate from AppendAddOns, with the same comma
        /// joining.
        /// </summary>
        public void AppendAddOnsSelected(IEnumerable<string> addOns)
        {
            AppendParameter(ParamAddOnsSelected, string.Join(",", addOns));
        }

        public void AppendInApp()
        {
            AppendParameter(ParamInApp, "1");
        }

        public void AppendAdditionalInfo()
        {
            AppendParameter(ParamAdditionalInfo, "1");
        }

        public void AppendFlow(string flow)
        {
            AppendParameter(ParamFlow, flow);
        }
        public void AppendSubscriptionId(string subscriptionId)
        {
            AppendParameter(ParamSubscriptionId, subscriptionId);
        }

        public void AppendRegion(string region)
        {
            AppendParameter(ParamRegion, region);
        }

        public void AppendScreenName(string screenName)
        {
            AppendParameter(ParamScreen, screenName);
        }
       
        public void AppendRegionalFormat(string regionalFormat)
        {
            AppendParameter(ParamRegionalFormat, regionalFormat);
        }

        public void AppendBetaChannelUser()
        {
            AppendParameter(BetaChannelUser, "true");
        }

        public void AppendSurveyUsageUserPseudoId(string userPseudoId)
        {
            AppendParameter(ParamSurveyUsageUserPseudoId, userPseudoId);
        }

        public void AppendSurveyUsageApplicationId(string applicationId)
        {
            AppendParameter(ParamSurveyUsageApplicationId, applicationId);
        }

        public void AppendSurveyUsageAccountId(string accountId)
        {
            AppendParameter(ParamSurveyUsageAccountId, accountId);
        }

        public void AppendSurveyUsageDeviceId(string deviceId)
        {
            AppendParameter(ParamSurveyUsageDeviceId, deviceId);
        }

        public void AppendPushtkn(string devideId)
        {
            AppendParameter(ParamPushtkn, devideId);
        }

        public void AppendAccount(string account)
        {
            AppendParameter(ParamAccount, account);
        }

        public void AppendToken(string token)
        {
            AppendParameter(ParamToken, token);
        }

        public void AppendClientVersion(string clientVersion)
        {
            AppendParameter(ParamClientVersion, clientVersion);
        }

        public void AppendCartVersion(string cartVersion)
        {
            AppendParameter(ParamCartVersion, cartVersion);
        }

        /// <summary>
        /// Formats the int with the current culture and does not escape it; 3 gives quantity=3.
        /// </summary>
        public void AppendQuantity(int quantity)
        {
            AppendParameter(ParamQuantity, quantity.ToString());
        }

        /// <summary>
        /// The only method with a caller-chosen key. The key is written unescaped while the value
        /// is escaped, so AppendMtm("mtm_x", "a b") gives mtm_x=a%20b.
        /// </summary>
        public void AppendMtm(string paramName, string value)
        {
            AppendParameter(paramName, System.Uri.EscapeDataString(value));
        }

        /// <summary>
        /// Null or empty names write nothing. A whitespace-only name is still escaped and written,
        /// unlike in AppendCountry.
        /// </summary>
        public void AppendProtocolName(string protocolName)
        {
            if (!string.IsNullOrEmpty(protocolName))
            {
                AppendParameter(ProtocolName, System.Uri.EscapeDataString(protocolName));
            }
        }

        /// <summary>
        /// Every public Append method funnels through here to write its pair. Because it is
        /// protected virtual, a subclass can change how each pair is written. A null value is
        /// interpolated as empty text, which gives key=.
        /// </summary>
        protected virtual void AppendParameter(string paramName, string paramValue)
        {
            if (ShouldAddDelimiter)
            {
                stringBuilder.Append(Delimiter);
            }
            stringBuilder.Append($"{paramName}={paramValue}");
        }

        /// <summary>
        /// Writes a bare key with no '=' and no value. It is still preceded by '&amp;' when the
        /// builder is not empty, e.g. model=X&amp;flag.
        /// </summary>
        protected virtual void AppendParameter(string paramName)
        {
            if (ShouldAddDelimiter)
            {
                stringBuilder.Append(Delimiter);
            }
            stringBuilder.Append($"{paramName}");
        }
    }
}
