/*
 * Turns one ActivityInfo into display-ready properties: a localized and formatted description, the
 * mail address, the type, the creation time converted from UTC to local time, and the details.
 * Every property raises a change notification when set. HasDetails is derived from Details and is
 * notified whenever Details changes. IsSelected is the only state that is not taken from the
 * activity.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight;
using MiraLor.Localization;
using GalreRex.Mail.Core.Enums;
using GalreRex.Mail.Core.Messages;

namespace GalreRex.Mail.Wpf.ViewModels
{
    public class ActivityViewModel : ViewModelBase
    {
        private readonly ILocalization localization;

        public ActivityViewModel(ActivityInfo activityInfo, ILocalization localization)
        {
            this.localization = localization;
            // The resource key is built from the activity's text form; for example, an activity
            // that prints as X gives the key OSM_Activity_X.
            var activityKey = $"OSM_Activity_{activityInfo.Activity}";

            var localized = localization.Localize(activityKey);
            var parameters = activityInfo.Parameters.ToArray();
            // The parameters fill the {0}, {1}… placeholders of the localized text in order.
            // string.Format throws a FormatException if the text refers to more placeholders than
            // there are parameters.
            Activity = string.Format(localized, parameters);
            MailAddress = activityInfo.MailAddress;
            Type = activityInfo.Type;
            // ToLocalTime uses the machine's time zone. A value whose Kind is already Local is
            // returned unchanged.
            LocalDateCreated = activityInfo.UtcDateCreated.ToLocalTime();
            Details = activityInfo.Details;
        }

        private string activity;

        public string Activity
        {
            get { return activity; }
            set
            {
                activity = value; RaisePropertyChanged(nameof(Activity));
            }
        }

        private string mailAddress;

        public string MailAddress
        {
            get { return mailAddress; }
            set

            {
                // This equality check skips the notification when the value is unchanged, which
                // the Activity, Type and LocalDateCreated setters do not do.
                if (mailAddress == value)
                    return;

                mailAddress = value;
                RaisePropertyChanged(nameof(MailAddress));
            }
        }

        private ActivityType type;

        public ActivityType Type
        {
            get { return type; }
            set
            {
                type = value; RaisePropertyChanged(nameof(Type));
            }
        }


        private DateTime localDateCreated;
        public DateTime LocalDateCreated
        {
            get { return localDateCreated; }
            set
            {
                localDateCreated = value;
                RaisePropertyChanged(nameof(LocalDateCreated));
            }
        }

        private string details;

        public string Details
        {
            get { return details; }
            set
            {
                if (details == value)
                    return;

                details = value;
                RaisePropertyChanged(nameof(Details));
                // HasDetails has no setter of its own, so bindings learn of its change only
                // through this extra notification.
                RaisePropertyChanged(nameof(HasDetails));
            }
        }

        private bool isSelected;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value) return;
                isSelected = value;
                RaisePropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Null and empty details are both treated as no details.
        /// </summary>
        public bool HasDetails => !string.IsNullOrEmpty(Details);
    }
}
