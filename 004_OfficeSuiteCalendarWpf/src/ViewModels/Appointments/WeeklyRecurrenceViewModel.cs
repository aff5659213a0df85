/*
 * Selectable weekday option for weekly recurrence, with short and long labels and a sort order;
 * only IsSelected changes, and it raises change notification.
 */
using Prism.Mvvm;

namespace OfficeSuite.Calendar.Wpf.ViewModels.Appointments
{
	public class WeeklyRecurrenceViewModel : BindableBase
	{
		public WeeklyRecurrenceViewModel(string displayName, string longDisplayName, int displayOrder)
		{
			DisplayName = displayName;
			LongDisplayName = longDisplayName;
			DisplayOrder = displayOrder;
		}

		public string DisplayName { get; }
		public string LongDisplayName { get; }
		public int DisplayOrder { get; }

		private bool isSelected;

		public bool IsSelected
		{
			get => isSelected;
			set => this.SetProperty(ref isSelected, value);
		}
	}
}
