/*
 * Holds the chosen date-restriction filter as a short code string, with null meaning no limit, and
 * derives a localized title and an any-flag from it. SetDateRestrictCmd stores its command
 * parameter, and each real change notifies both derived properties.
 */
using System.Windows;
using System.Windows.Input;
using QuareFen.Localization.Resources;
using MiraLor;

namespace OnlineImageSearch
{
    /// <summary>
    /// View model of connection between Image TIME search and data binding functionality
    /// </summary>
    internal class ImageTimeViewModel : ViewModelBase
    {
        /// <summary>
        /// 1 day option
        /// </summary>
        public static string ONE_DAY = "d1";

        /// <summary>
        /// 1 week option
        /// </summary>
        public static string ONE_WEEK = "w1";

        /// <summary>
        /// 1 month option
        /// </summary>
        public static string ONE_MONTH = "m1";

        /// <summary>
        /// 1 year option
        /// </summary>
        public static string ONE_YEAR = "y1";

        /// <summary>
        /// Null by default, so IsTimeTypeAny starts true and TimeTitleString starts empty.
        /// </summary>
        private string dateRestrict;
        public string DateRestrict
        {
            get { return dateRestrict; }
            set
            {
                if (DateRestrict != value)
                {
                    dateRestrict = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged(nameof(TimeTitleString));
                    NotifyPropertyChanged(nameof(IsTimeTypeAny));
                }
            }
        }

        public ICommand SetDateRestrictCmd
        {
            // A non-string parameter throws InvalidCastException on the cast; null clears the
            // restriction.
            get { return new DelegateCommand(value => DateRestrict = (string)value); }
        }

        /// <summary>
        /// Formats a human readable UI-Friendly string
        /// </summary>
        public string TimeTitleString
        {
            get
            {
                // Compared by value against the four option codes; anything else, including null
                // or an unlisted code such as "d2", falls through to an empty title.
                if (DateRestrict == ONE_DAY)
                    return SharedStrings.OnlineImageSearch_ONE_DAY;
                else if (DateRestrict == ONE_WEEK)
                    return SharedStrings.OnlineImageSearch_ONE_WEEK;
                else if (DateRestrict == ONE_MONTH)
                    return SharedStrings.OnlineImageSearch_ONE_MONTH;
                else if (DateRestrict == ONE_YEAR)
                    return SharedStrings.OnlineImageSearch_ONE_YEAR;
                return string.Empty;
            }
        }

        public bool IsTimeTypeAny { get { return (DateRestrict == null); } }
    }
}
