/*
 * Holds the snooze duration chosen in the alarm window, and notifies bindings only when the value
 * actually changes.
 */
using OfficeSuite.Organizer.Wpf.Models;
using Prism.Mvvm;

namespace OfficeSuite.Calendar.Wpf.ViewModels.Alarms
{
	public class AlarmSnoozeViewModel : BindableBase
	{
		private XamlTimespan? snoozeValue;

		public AlarmSnoozeViewModel()
		{
		}

		public XamlTimespan? Snooze
		{
			get => snoozeValue;
			set
			{
				if (snoozeValue != value)
				{
					snoozeValue = value;
					RaisePropertyChanged("Snooze");
				}
			}
		}
	}
}
