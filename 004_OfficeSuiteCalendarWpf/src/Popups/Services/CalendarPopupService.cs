/*
 * Drives the calendar's event, mini-calendar and group-header popups through four commands created
 * in the constructor. For an occurrence element, it fills the shared event popup with an
 * EventPopupViewModel and targets it. For a calendar button or a group-header date, it loads that
 * day's occurrences into an EventListPopupViewModel shown in the matching popup. The async paths
 * run without being awaited, passed to Forget with the logger. Popups come from the provider and
 * are reused, so each show replaces Content, and replaced or closed list view models are disposed.
 */
namespace OfficeSuite.Calendar.Wpf.Popups.Services;

using QuareFen.Wpf.Controls.Popups;
using OfficeSuite.Calendar.Controls.Wpf;
using OfficeSuite.Calendar.Wpf.Popups.Contracts;
using OfficeSuite.Calendar.Wpf.Popups.Controls;
using OfficeSuite.Calendar.Wpf.Popups.ViewModels;
using OfficeSuite.Calendar.Wpf.ScheduleView.ExpLegacyBridge;
using OfficeSuite.Calendar.Wpf.ScheduleView.ViewModels;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Controls.ScheduleView;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.Services;
using Prism.Commands;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

internal class CalendarPopupService : ICalendarPopupService
{
    private readonly ILogger logger;
    private readonly ICalendarPopupProvider calendarPopupProvider;
    private readonly CalendarFoldersViewModel calendarFoldersViewModel;
    private readonly ScheduleViewModel2 calendarScheduleViewModel;
    private readonly IApplication application;
    private readonly IOccurrenceLoader occurrenceLoader;
    private readonly Func<DateTime, bool, EventListPopupViewModel> eventListPopupViewModelFactory;
    /// <summary>
    /// Holds the latest binding that closes the mini-calendar popup when the button's text changes;
    /// each show replaces it.
    /// </summary>
    private IBinding calendarButtonContentBinding;
    public CalendarPopupService(
        ILogger logger,
        ICalendarPopupProvider calendarPopupProvider,
        CalendarFoldersViewModel calendarFoldersViewModel,
        ScheduleViewModel2 calendarScheduleViewModel,
        IApplication application,
        IOccurrenceLoader occurrenceLoader,
        Func<DateTime, bool, EventListPopupViewModel> eventListPopupViewModelFactory)
    {
        this.logger = logger; 
        this.calendarPopupProvider = calendarPopupProvider;
        this.calendarFoldersViewModel = calendarFoldersViewModel;
        this.calendarScheduleViewModel = calendarScheduleViewModel;
        this.application = application;
        this.occurrenceLoader = occurrenceLoader;
        this.eventListPopupViewModelFactory = eventListPopupViewModelFactory;

        this.ShowEventPopupCommand = new DelegateCommand<object>(this.ShowEventPopup) { IsActive = true };
        this.TryCloseEventPopupCommand = new DelegateCommand<object>(this.TryCloseEventPopup) { IsActive = true };
        this.ShowMiniCalendarPopupCommand = new DelegateCommand<CalendarButton>(this.ShowMiniCalendarPopup) { IsActive = true };
        this.ShowGroupHeaderPopupCommand = new DelegateCommand<DateOnlyEventArgs>(this.ShowGroupHeaderPopup) { IsActive = true };
    }

    private void ShowEventPopup(object parameter)
    {
        // Only occurrence containers and list box items get a popup, and nothing happens while the
        // left mouse button is down.
        if (!(parameter is OccurrenceContainer || parameter is ListBoxItem)
            || Mouse.LeftButton == MouseButtonState.Pressed)
        {
            return;
        }

        var frameworkElement = (FrameworkElement)parameter;

        var appointmentPopupControl = frameworkElement.FindParent<AppointmentPopupControl>(false);

        // An AppointmentPopupControl ancestor with ShowEventPopup false suppresses the popup for
        // its contents.
        if (appointmentPopupControl != null
         && !appointmentPopupControl.ShowEventPopup)
        {
            return;
        }

        var eventPopup = this.calendarPopupProvider.EventPopup;
        // The popup is only retargeted while the element's window is active. The popup instance is
        // created, on first need, before this check.
        if (!Window.GetWindow(frameworkElement).IsActive)
        {
            return;
        }

        // Sets Content and PlacementTarget but never IsOpen, leaving opening to the popup itself.
        eventPopup.Content = new EventPopupViewModel(this.application, this.GetOccurrenceFromDataContext(frameworkElement), this.calendarScheduleViewModel);
        eventPopup.PlacementTarget = frameworkElement;
    }

    private Occurrence GetOccurrenceFromDataContext(FrameworkElement frameworkElement)
    {
        // A container carries the Occurrence directly as DataContext, while a list box item
        // carries an OccurrencePopupViewModel wrapping it. Any other element throws.
        if (frameworkElement is OccurrenceContainer occurrenceContainer)
        {
            return (Occurrence)occurrenceContainer.DataContext;
        }

        if (frameworkElement is ListBoxItem listBoxItem)
        {
            var dataContext = (OccurrencePopupViewModel)listBoxItem.DataContext;
            return dataContext.Occurrence;
        }

        throw new InvalidOperationException("OccurrenceContainer or ListBoxItem expected.");
    }

    private void TryCloseEventPopup(object parameter)
    {
        if (this.calendarPopupProvider.EventPopup.IsOpen)
        {
            this.calendarPopupProvider.EventPopup.Close(false, true);
        }
    }

    private void ShowMiniCalendarPopup(CalendarButton calendarButton)
    {
        this.ShowMiniCalendarPopupAsync(calendarButton).Forget(this.logger);
    }

    private async Task ShowMiniCalendarPopupAsync(CalendarButton calendarButton)
    {
        // Returns for a null button or any button type other than Normal and All. Because && binds
        // tighter than ||, the two type tests form one group.
        if (calendarButton == null || calendarButton.ButtonType != CalendarButtonType.Normal && calendarButton.ButtonType != CalendarButtonType.All)
        {
            return;
        }

        if (((FrameworkElement)calendarButton).DataContext is CalendarButtonContent calendarButtonContent)
        {
            var date = calendarButtonContent.Date;
            // The day's data source decides whether anything is shown; a null entry or one without
            // occurrences leaves the popup unchanged.
            var dataSource = this.calendarFoldersViewModel.VisibleRangeDataSource[date];

            if (dataSource?.HasOccurrencies ?? false)
            {
                var proxy = this.eventListPopupViewModelFactory(date, false);

                // Loads occurrences from the button's date through the same date, so exactly one
                // day.
                var occurrences = await this.occurrenceLoader.LoadAsync(DateOnly.FromDateTime(date), DateOnly.FromDateTime(date), false, false);

                proxy.AddItems(occurrences);

                var popup = this.calendarPopupProvider.MiniCalendarPopup;

                // the popup is still visible, so attach handler to remove content after popup is already closed
                if (popup.IsOpen && popup.IsChildHitTestable())
                {
                    // The local handler captures proxy and calendarButton, so the swap after
                    // closing uses this call's values. It unsubscribes itself on its first run.
                    popup.Closed += Popup_Closed;
                }
                else
                {
                    // When the popup is not showing its content, the new view model goes in at
                    // once. The previous EventListPopupViewModel is disposed unless it is the same
                    // instance.
                    if (popup.Content is EventListPopupViewModel previousViewModel && !ReferenceEquals(previousViewModel, proxy))
                    {
                        previousViewModel.Dispose();
                    }

                    popup.Content = proxy;
                    popup.PlacementTarget = calendarButton;
                }

                // Any change to the button content's Text sets IsOpen false on the popup.
                this.calendarButtonContentBinding = calendarButtonContent
                    .BindProperty(c => c.Text)
                    .ToCommand(_ =>
                    {
                        popup.IsOpen = false;
                    });

                void Popup_Closed(object sender, PopupClosedEventArgs e)
                {
                    popup.Closed -= Popup_Closed;
                    if (popup.Content is EventListPopupViewModel replacedViewModel && !ReferenceEquals(replacedViewModel, proxy))
                    {
                        replacedViewModel.Dispose();
                    }

                    popup.Content = proxy;
                    popup.PlacementTarget = calendarButton;
                }
            }
        }
    }

    private void ShowGroupHeaderPopup(DateOnlyEventArgs dateOnlyEventArgs)
    {
        this.ShowGroupHeaderPopupAsync(dateOnlyEventArgs).Forget(this.logger);
    }

    private async Task ShowGroupHeaderPopupAsync(DateOnlyEventArgs dateOnlyEventArgs)
    {
        // The header's DateOnly becomes midnight on that day, and the loader then gets that day as
        // both start and end.
        var date = dateOnlyEventArgs.Date.ToDateTime(TimeOnly.MinValue);

        var proxy = this.eventListPopupViewModelFactory(date, true);

        var occurrences = await this.occurrenceLoader.LoadAsync(DateOnly.FromDateTime(date), DateOnly.FromDateTime(date), false, false);

        proxy.AddItems(occurrences);

        var popup = this.calendarPopupProvider.GroupHeaderPopup;
        popup.Content = proxy;

        var frameworkElement = (FrameworkElement)dateOnlyEventArgs.OriginalSource;

        if (popup.Child is FrameworkElement child)
        {
            // Widens the popup to the element width plus a tenth of it, but never below MinWidth:
            // an element 100 wide gives 100 + 2 × 5 = 110.
            child.Width = Math.Max(frameworkElement.ActualWidth + 2 * (frameworkElement.ActualWidth / 20), child.MinWidth);
        }
        
        // The month-view rectangle for the date sizes the offsets; this expects a ScheduleView
        // ancestor.
        var parentRect = frameworkElement
            .FindParent<ScheduleView>(false)
            .GetMonthViewRect(dateOnlyEventArgs.Date);

        popup.PlacementTarget = frameworkElement;
        // The offsets move the popup by half the size difference. A 300-high rect with a 20-high
        // element gives a vertical offset of -140; a 200-wide rect with a 100-wide element gives a
        // horizontal offset of 50.
        popup.VerticalOffset = -(parentRect.Height - frameworkElement.ActualHeight) / 2;
        popup.HorizontalOffset = (parentRect.Width - frameworkElement.ActualWidth) / 2;

        // Subscribed before opening so the close handler can dispose the list view model. The
        // handler removes itself, so each open adds one subscription.
        popup.Closed += this.GroupHeaderPopup_Closed;
        popup.IsOpen = true;
    }

    private void GroupHeaderPopup_Closed(object sender, PopupClosedEventArgs e)
    {
        // When the group header popup closes, unsubscribes and disposes the
        // EventListPopupViewModel left in Content.
        var popup = (OfficeSuitePopup)sender;
        if (popup != null)
        {
            popup.Closed -= this.GroupHeaderPopup_Closed;
            if (popup.Content is EventListPopupViewModel eventListPopupViewModel)
            {
                eventListPopupViewModel.Dispose();
            }
        }
    }

    public ICommand ShowEventPopupCommand { get; }

    public ICommand TryCloseEventPopupCommand { get; }

    public ICommand ShowMiniCalendarPopupCommand { get; }

    public ICommand ShowGroupHeaderPopupCommand { get; }
}
