/*
 * Keeps the alarm list scrolled to the view model's selected alarm, bringing it into view on load,
 * on every selection change and on every change to the alarms collection. Each alarm's Open button
 * passes that alarm's notification to the global event-editing command.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using OfficeSuite.Calendar.Wpf.ViewModels.Alarms;
using OfficeSuite.Organizer.Wpf.Controls;

namespace OfficeSuite.Calendar.Wpf.Views.Alarms;

public partial class AlarmsListView : UserControlBase
{
	public AlarmsListView()
	{
		InitializeComponent();
		Loaded += OnLoaded;
		Unloaded += OnUnloaded;
	}

	private AlarmsViewModel ViewModel => DataContext as AlarmsViewModel;

	private void OnLoaded(object sender, RoutedEventArgs e)
	{
		AlarmsListbox.SelectionChanged += ViewModel_AlarmSelectionChanged;
		// Removing the handler before adding it keeps a single subscription when the control is
		// loaded again after an unload.
		ViewModel.Alarms.CollectionChanged -= AlarmsOnCollectionChanged;
		ViewModel.Alarms.CollectionChanged += AlarmsOnCollectionChanged;

		ScrollToSelectedAlarm();
	}

	private void ViewModel_AlarmSelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		ScrollToSelectedAlarm();
	}

	/// <summary>
	/// Open shows the reminder's event (its occurrence) in the event window, through the calendar's edit request.
	/// </summary>
	private void OpenButton_Click(object sender, RoutedEventArgs e)
	{
		// The button's data context is its alarm row, and any other context makes the click do
		// nothing.
		if ((sender as FrameworkElement)?.DataContext is AlarmViewModel alarm)
		{
			CommonServiceLocator.ServiceLocator.Current.GetInstance<OfficeSuite.Organizer.Wpf.Core.IGlobalCommands>().EditEvents.Execute(alarm.OpenAppointmentEditorNotification);
		}
	}

	private void OnUnloaded(object sender, RoutedEventArgs e)
	{
		ViewModel.Alarms.CollectionChanged -= AlarmsOnCollectionChanged;
	}

	private void ScrollToSelectedAlarm()
	{
		// With no selected alarm, the list keeps its current scroll position.
		if (ViewModel.SelectedAlarm != null)
		{
			AlarmsListbox.ScrollIntoView(ViewModel.SelectedAlarm);
		}
	}

	private void AlarmsOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
	{
		ScrollToSelectedAlarm();
	}
}
