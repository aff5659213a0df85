/*
 * Keeps appointment invitee view models ordered by their State value: the list is sorted once when
 * it is built and again after each add or replace notification.
 */
using System.Collections.Specialized;
using OfficeSuite.Calendar.Wpf.ViewModels.Appointments;
using OfficeSuite.Framework.Wpf.Collections;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Calendar.Wpf.Collections;

public class ObservableAppointmentInviteesCollection : SortableObservableCollection<AppointmentInviteeViewModel>
{
	public ObservableAppointmentInviteesCollection(IEnumerable<AppointmentInviteeViewModel> collection)
		: base(collection)
	{
		Sort(x => x.State);
	}

	protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
	{
		base.OnCollectionChanged(e);

		// Remove, Move and Reset notifications trigger no sort here.
		if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Replace)
		{
			Sort(x => x.State);
		}
	}
}
