/*
 * Keeps the chosen usage-rights filter as a query string and maps it to a localized label, a
 * license abbreviation and a license link. Rights starts empty, meaning no restriction;
 * SetRightsCmd assigns its command parameter to Rights, and each real change also notifies the
 * visibility and label properties that depend on it. The lookups index three static dictionaries
 * keyed by the same five option strings, so Rights must hold one of those values.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using QuareFen.Localization.Resources;
using MiraLor;

namespace OnlineImageSearch
{
    /// <summary>
    /// View model of connection between Image RIGHTS search and data binding functionality
    /// </summary>
    internal class ImageRightsViewModel : ViewModelBase
    {

        /// <summary>
        /// No rights restrictions option
        /// </summary>
        public static string ALL_RIGHTS = string.Empty;

        /// <summary>
        /// "Share, Modify" rights option
        /// </summary>
        public static string SHARE_MODIFY_RIGHTS = "(cc_publicdomain|cc_attribute)";

        /// <summary>
        /// "Share" rights option
        /// </summary>
        public static string SHARE_RIGHTS = "(cc_publicdomain|cc_attribute|cc_nonderived)";

        /// <summary>
        /// "Share, Modify, No Commercial" rights option
        /// </summary>
        public static string SHARE_MODIFY_NONCOMMERCIAL_RIGHTS = "(cc_publicdomain|cc_attribute|cc_noncommercial)";

        /// <summary>
        /// "Share, No Commercial" rights option
        /// </summary>
        public static string SHARE_NONCOMMERCIAL_RIGHTS = "(cc_publicdomain|cc_attribute|cc_noncommercial|cc_nonderived)";

        /// <summary>
        /// Every table needs an entry for each option string, or the matching property throws
        /// KeyNotFoundException.
        /// </summary>
        private static Dictionary<string, string> RIGHTS_HUMAN_TRANSLATIONS = new Dictionary<string, string>
        {
            { ALL_RIGHTS,                       SharedStrings.OnlineImageSearch_Rights },
            { SHARE_MODIFY_RIGHTS,              SharedStrings.OnlineImageSearch_SHARE_MODIFY_RIGHTS },
            { SHARE_RIGHTS,                     SharedStrings.OnlineImageSearch_SHARE_RIGHTS },
            { SHARE_MODIFY_NONCOMMERCIAL_RIGHTS,SharedStrings.OnlineImageSearch_SHARE_MODIFY_NONCOMMERCIAL_RIGHTS },
            { SHARE_NONCOMMERCIAL_RIGHTS,       SharedStrings.OnlineImageSearch_SHARE_NONCOMMERCIAL_RIGHTS },
        };

        /// <summary>
        /// The unrestricted option maps to an empty abbreviation, and to an empty link in the next
        /// table.
        /// </summary>
        private static Dictionary<string, string> RIGHTS_ABBREVIATIONS = new Dictionary<string, string>
        {
            { ALL_RIGHTS,                       string.Empty },
            { SHARE_MODIFY_RIGHTS,              "CC BY" },
            { SHARE_RIGHTS,                     "CC BY-ND" },
            { SHARE_MODIFY_NONCOMMERCIAL_RIGHTS,"CC BY-NC" },
            { SHARE_NONCOMMERCIAL_RIGHTS,       "CC BY-NC-ND" },
        };

        private static Dictionary<string, string> RIGHTS_LINKS = new Dictionary<string, string>
        {
            { ALL_RIGHTS,                       string.Empty },
            { SHARE_MODIFY_RIGHTS,              "https://creativecommons.org/licenses/by/3.0/" },
            { SHARE_RIGHTS,                     "https://creativecommons.org/licenses/by-nd/3.0/" },
            { SHARE_MODIFY_NONCOMMERCIAL_RIGHTS,"https://creativecommons.org/licenses/by-nc/3.0/" },
            { SHARE_NONCOMMERCIAL_RIGHTS,       "https://creativecommons.org/licenses/by-nc-nd/3.0/" },
        };

        /// <summary>
        /// Starting at ALL_RIGHTS lets the label lookups succeed before any selection and starts
        /// with the clear control hidden.
        /// </summary>
        private string rights = ALL_RIGHTS;
        public string Rights
        {
            get { return rights; }
            set
            {
                if (Rights != value)
                {
                    rights = value;
                    NotifyPropertyChanged();
                    // Both derived properties read Rights, so their bindings are told to refresh
                    // here as well.
                    NotifyPropertyChanged(nameof(ClearRightsVisibility));
                    NotifyPropertyChanged(nameof(RightsHumanReadable));
                }
            }
        }

        public Visibility ClearRightsVisibility
        {
            // Hidden rather than Collapsed, so the clear control keeps its layout space while no
            // restriction is set.
            get { return Rights != ALL_RIGHTS ? Visibility.Visible : Visibility.Hidden; }
        }

        public string RightsHumanReadable
        {
            // The dictionary indexer throws KeyNotFoundException for a value outside the five
            // options and ArgumentNullException for null.
            get { return RIGHTS_HUMAN_TRANSLATIONS[Rights]; }
        }

        public string LicenseLink
        {
            // This and LicenseAbbreviation raise no change events of their own; they give the
            // value for Rights at read time, e.g. the share-modify option yields "CC BY".
            get { return RIGHTS_LINKS[Rights]; }
        }

        public string LicenseAbbreviation
        {
            get { return RIGHTS_ABBREVIATIONS[Rights]; }
        }

        public ICommand SetRightsCmd
        {
            // The parameter must be a string; any other type throws InvalidCastException.
            get { return new DelegateCommand(value => Rights = (string)value); }
        }
    }
}
