/*
 * Holds invitee view-model state for an appointment editor: an initial snapshot, a current
 * snapshot, and a list of removed invitees that starts empty.
 */
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using OfficeSuite.Calendar.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Core.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using OfficeSuite.Calendar.Core.Models;
using OfficeSuite.Calendar.Wpf.Converters;
using System;

namespace OfficeSuite.Calendar.Wpf.Services
{
	public class InviteeViewModelStateManager : IInviteeViewModelStateManager
	{
		public InviteeViewModelStateManager()
		{
			RemovedInvitees = new List<AppointmentInviteeViewModel>();
		}

		public Memento<List<AppointmentInviteeViewModel>> InviteesInitialMemento { get; set; }
		public Memento<ObservableCollection<AppointmentInviteeViewModel>> InviteesCurrentMemento { get; set; }
		public List<AppointmentInviteeViewModel> RemovedInvitees { get; set; }

		/// <summary>
		/// An invitee is new unless its address appears in either snapshot, compared with
		/// string.Equals, which is ordinal and case-sensitive. An invitee with no address is always
		/// new, and so is every invitee when both snapshots or their states are null.
		/// </summary>
		public bool IsNewInvitee(AppointmentInviteeViewModel invitee)
		{
			bool isNew = true;

			if (invitee.EmailAddress?.Address != null)
			{
				isNew = InviteesInitialMemento?.State?.Any(x => string.Equals(x.EmailAddress?.Address, invitee.EmailAddress?.Address)) != true
				                                  && InviteesCurrentMemento?.State?.Any(x => string.Equals(x.EmailAddress?.Address, invitee.EmailAddress?.Address)) != true;
			}

			return isNew;
		}
	}
}
