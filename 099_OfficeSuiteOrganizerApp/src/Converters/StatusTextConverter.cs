/*
 * Produces the status bar text from a status, a last sync time and a busy description, bound in
 * that order. Each status maps to a localized template. ServerBusy fills the busy description into
 * its template. Idle and Offline switch to the last-sync template when a real sync time exists.
 * Other statuses show their template as it is.
 */
using CommonServiceLocator;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace OfficeSuite.Organizer.App.Converters
{
	internal class StatusTextConverter : IMultiValueConverter
	{
		/// <summary>
		/// Static, so all instances share it; it is filled on first use and then reused.
		/// </summary>
		private static Dictionary<StatusBarStatus, string> statusToText;

		/// <summary>
		/// Cached per instance when the property below is first read.
		/// </summary>
		private string lastSyncTimeStatus;

		private string LastSyncTimeStatus
		{
			get
			{
				if (this.lastSyncTimeStatus == null)
				{
					this.lastSyncTimeStatus = OfficeStrings.OSM_Status_LastSyncTime;
				}

				return this.lastSyncTimeStatus;
			}
		}

		private IReadOnlyDictionary<StatusBarStatus, string> StatusToText
		{
			get
			{
				if (StatusTextConverter.statusToText == null)
				{
					StatusTextConverter.statusToText = new Dictionary<StatusBarStatus, string>
					{
						[StatusBarStatus.Idle] = OfficeStrings.OSM_Status_Idle,
						[StatusBarStatus.Offline] = OfficeStrings.OSM_Status_Offline,
						[StatusBarStatus.SyncingFolders] = OfficeStrings.OSM_Status_SyncingFolders,
						[StatusBarStatus.SyncingMessages] = OfficeStrings.OSM_Status_SyncingMessages,
						[StatusBarStatus.SyncingEvents] = OfficeStrings.OSM_Status_SyncingEvents,
						[StatusBarStatus.SyncingContacts] = OfficeStrings.OSM_Status_SyncingContacts,
						[StatusBarStatus.ServerBusy] = OfficeStrings.OSM_Status_ServerBusy
					};
				}

				return StatusTextConverter.statusToText;
			}
		}

		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// The casts throw if values[0] is unset or is not a StatusBarStatus, or if values[1]
			// is unset; a null sync time is allowed.
			var status = (StatusBarStatus)values[0];
			var lastSyncTime = (DateTime?)values[1];
			var busyDescription = values[2];

			// A status missing from the dictionary throws a KeyNotFoundException from the indexer.
			var result = this.StatusToText[status];

			if (status == StatusBarStatus.ServerBusy && busyDescription != null && busyDescription != DependencyProperty.UnsetValue)
			{
				result = string.Format(result, busyDescription.ToString());
			}
			else if (status == StatusBarStatus.Idle || status == StatusBarStatus.Offline)
			{
				// DateTime.MinValue counts as no sync. The time is formatted with the current
				// culture's short time pattern, such as 14:05 or 2:05 PM, not with the culture
				// argument.
				if (lastSyncTime.HasValue && lastSyncTime != DateTime.MinValue)
				{
					result = string.Format(this.LastSyncTimeStatus, lastSyncTime.Value.ToShortTimeString());
				}
			}

			return result;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			// Returning null means no back-conversion is offered.
			return null;
		}
	}
}
