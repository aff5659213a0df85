/*
 * Holds alarm view models in an observable set that uses AlarmViewModelEqualityComparer to decide
 * equality, and re-sorts them by event start date after each change notification.
 */
using System.Collections.Specialized;
using OfficeSuite.Calendar.Wpf.Comparers;
using OfficeSuite.Calendar.Wpf.ViewModels.Alarms;
using OfficeSuite.Framework.Wpf.Collections;

namespace OfficeSuite.Calendar.Wpf.Collections;

public class ObservableAlarmsSet : ObservableSet<AlarmViewModel>
{
	public ObservableAlarmsSet()
		: base(new AlarmViewModelEqualityComparer())
	{
	}

	public ObservableAlarmsSet(IEnumerable<AlarmViewModel> collection)
		: base(collection, new AlarmViewModelEqualityComparer())
	{
	}

	protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
	{
		base.OnCollectionChanged(e);

		// Move notifications are skipped, so a move never starts another sort.
		if (e.Action != NotifyCollectionChangedAction.Move)
		{
			Sort(x => x.EventStartDate);
		}
	}
}
