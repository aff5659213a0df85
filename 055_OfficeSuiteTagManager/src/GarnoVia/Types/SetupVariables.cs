/*
 * Collects the startup values the tag manager is seeded with, as a dictionary of strings keyed by
 * the constants below. The constructor requires app id, build number and device id, stores the
 * numbers as text and the premium flag as "free" or "premium", and the Add methods append optional
 * entries later. GetVariables returns the dictionary itself, so entries added afterwards show up
 * in any later enumeration.
 */
using System;
using System.Collections.Generic;
namespace OfficeSuite.TagManager.GarnoVia.Types
{
    // holds setup variables for Tag Manager Logic
    public class SetupVariables : ISetupVariables
    {
        public const string AppId = "app id";
        public const string BuildNumber = "build number";
        public const string OSBuildNumber = "os build number";
        public const string OSRevision = "os revision";
        public const string DeviceId = "device id";
        public const string True = "true";
        public const string False = "false";
        public const string Permile = "permile";
        public const string StartDate = "start date";
        public const string Referrer = "referrer";
        public const string Partner = "partner";
        public const string Language = "language";
        public const string CountryCode = "country code";
        public const string IsSingleModule = "single module landing page";
        public const string DaysSinceFirstStart = "daysSinceFirstStart";
        public const string IsBetaUser = "is beta user";
        public const string AppMode = "appMode";
        public const string CurrentDate = "currentDate";

        /// <summary>
        /// Uses the default ordinal string comparison and holds one entry per key, because Add
        /// rejects a repeat.
        /// </summary>
        private Dictionary<string, string> variables;

        public SetupVariables(
            string appId, string buildNumber, int permile,
            string deviceId, int osBuildNumber, int osRevision, bool isPremium = false)
        {
            // Only the three string arguments are checked, since the numbers and the flag cannot
            // be null.
            if ( appId == null ) 
            {
                throw new ArgumentNullException(nameof(appId));
            }

            if ( buildNumber == null ) 
            {
                throw new ArgumentNullException(nameof(buildNumber));
            }

            if ( deviceId == null ) 
            {
                throw new ArgumentNullException(nameof(deviceId));
            }

            // Starts with eight entries, one of them keyed "true" with the value "true". Numbers
            // become their ToString text, so a permile of 250 is stored as "250".
            variables = new Dictionary<string, string>() {
                { AppId, appId },
                { BuildNumber, buildNumber },
                { True, True },
                { Permile, permile.ToString() },
                { DeviceId, deviceId },
                { OSBuildNumber, osBuildNumber.ToString() },
                { OSRevision, osRevision.ToString() },
                { AppMode, GetAppModeVariableValue(isPremium) }
            };
        }

        public void AddStartDate(string startDate)
        {
            // Dictionary.Add throws if the key already exists, so each Add method succeeds at most
            // once per instance. A null value is stored as given.
            variables.Add(StartDate, startDate);
        }

        public void AddReferrer(string referrer)
        {
            variables.Add(Referrer, referrer);
        }

        public void AddPartner(string partner)
        {
            variables.Add(Partner, partner);
        }

        public void AddLanguage(string language)
        {
            variables.Add(Language, language);
        }

        public void AddCountryCode(string countryCode)
        {
            variables.Add(CountryCode, countryCode);
        }

        public void AddIsSingleModule(bool isSingleModule)
        {
            // Flags are stored as the "true" and "false" constants rather than bool.ToString,
            // which would give "True" and "False".
            variables.Add(IsSingleModule, isSingleModule ? True : False);
        }

        public void AddIsBetaUser(bool isBetaUser)
        {
            variables.Add(IsBetaUser, isBetaUser ? True : False);
        }
        
        /// <summary>
        /// Yields the same text that AddIsBetaUser stores, without touching the dictionary.
        /// </summary>
        public static string GetIsBetaUserVariableValue(bool isBetaUser)
        {
            if (!isBetaUser)
            {
                return False;
            }

            return True;
        }

        public static string GetAppModeVariableValue(bool isPremiumUser)
        {
            if (!isPremiumUser)
            {
                return "free";
            }

            return "premium";
        }

        public IEnumerable<KeyValuePair<string, string>> GetVariables()
        {
            return variables;
        }
    }
}
