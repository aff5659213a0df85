/*
 * Turns one ActivityInfo into display values: a localized, formatted message, the mail address,
 * the type, the local creation time and the details, with HasDetails derived from Details.
 */
using System;
using System.Linq;
using GalaSoft.MvvmLight;
using MiraLor.Localization;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Core.Messages;

namespace OfficeSuite.Organizer.App.ViewModels
{
	public class ActivityViewModel : ViewModelBase
	{
		#region Private Fields
		private readonly ILocalization localization;

		private string activity;

		private string mailAddress;

		private ActivityType type;

		private DateTime localDateCreated;

		private string details;

		private bool isSelected;

		#endregion

		#region Constructor

		public ActivityViewModel(ActivityInfo activityInfo, ILocalization localization)
		{
			this.localization = localization;

			// The key is OSM_Activity_ followed by the activity's text form, and the localized
			// result becomes the format string. For example, a text containing {0} with one
			// parameter gets that parameter substituted. string.Format throws FormatException if
			// the text references an index beyond the parameters supplied.
			var activityToken = localization.Localize(string.Format("OSM_Activity_{0}", activityInfo.Activity));

			var parameters = activityInfo.Parameters.ToArray<object>();

			Activity = string.Format(activityToken, parameters);

			MailAddress = activityInfo.MailAddress;

			Type = activityInfo.Type;

			// The time is held as UTC and converted to the machine's local time zone for display.
			LocalDateCreated = activityInfo.UtcDateCreated.ToLocalTime();
			Details = activityInfo.Details;
		}
		#endregion

		#region Public Properties

		public string Activity
		{
			get { return activity; }
			set
			{
				activity = value;
				RaisePropertyChanged("Activity");
			}
		}

		public string MailAddress
		{
			get { return mailAddress; }
			set
			{
				if (mailAddress != value)
				{
					mailAddress = value;
					RaisePropertyChanged("MailAddress");
				}
			}
		}

		public ActivityType Type
		{
			get { return type; }
			set
			{
				type = value;
				RaisePropertyChanged("Type");
			}
		}

		public DateTime LocalDateCreated
		{
			get { return localDateCreated; }
			set
			{
				localDateCreated = value;
				RaisePropertyChanged("LocalDateCreated");
			}			
		}

		public string Details
		{
			get { return details; }
			set
			{
				if (details != value)
				{
					details = value;
					RaisePropertyChanged("Details");
					// HasDetails has no setter of its own, so it is raised here to refresh
					// bindings when Details changes.
					RaisePropertyChanged("HasDetails");
				}
			}
		}

		public bool IsSelected
		{
			get { return isSelected; }
			set
			{
				if (isSelected != value)
				{
					isSelected = value;
					RaisePropertyChanged("IsSelected");
				}
			}
		}

		public bool HasDetails
		{
			get { return !string.IsNullOrEmpty(Details); }
		}
		#endregion


	}
}
